/*
 * A WPF tab for a component editor that shows one component's details and lets the user change its
 * owner and access scope. InitializeData binds a ComponentEditorData as the DataContext, enables
 * the details group and subscribes to rename, access and owner events on the shared
 * ScmEventMediator. The two button handlers first check the repository login, then run a dialog,
 * replace editorData.ComponentWorkingCopy with a new copy, and have the controller update the
 * shown visibility and mark the page dirty. Mediator events for this component either reload it
 * through the controller or sync the caption, and Cleanup removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.editors.component;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.util;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.repository.common;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.process.common;
using System.Threading;
using com.ibm.team.repository.client;
using com.ibm.team.filesystem.client;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.scm.common.events;
using com.ibm.team.process.@internal.common.rest;

namespace com.ibm.team.scm.ui.editors.component
{
    /// <summary>
    /// Interaction logic for ComponentEditOverViewTab.xaml
    /// </summary>
    public partial class ComponentEditOverViewTab : UserControl
    {
        private ComponentEditorData editorData;  //Keep track of the editor input, etc
        /// <summary>
        /// Set by the second constructor; it receives requests to reload components, show a new
        /// visibility, mark the page dirty and sync the caption.
        /// </summary>
        private ComponentEditViewController controller;
        private String eventsKey;
        private bool initialized;

        /// <summary>
        /// Does not call InitializeComponent, so the named controls are created only through the
        /// controller overload, which chains to this one first.
        /// </summary>
        public ComponentEditOverViewTab()
        {
            eventsKey = DateTime.Now.ToString("yyyyMMdd-HHmmss");
        }
        public ComponentEditOverViewTab(ComponentEditViewController controller) 
            : this()
        {
            this.controller = controller;
            InitializeComponent();
        }

        private void RefreshComponents()
        {
            // The work runs through an OperationRunner with a hidden progress viewer, so no
            // progress UI appears. The monitor is sized at 100 units: 10 are reported at once and
            // 80 go to the controller's reload. Done sits in a finally so the monitor closes even
            // if the reload throws.
            OperationRunner<object, object> o = new OperationRunner<object, object>(new HiddenProgressViewer());
            o.Run(delegate(object input, IProgressMonitor monitor)
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUILibrary_VSResources.FETCHING_COMPONENTS_MESSAGE, 100);
                try
                {
                    monitor.Worked(10);
                    this.controller.RefreshComponents(new SubProgressMonitor(monitor, 80));
                    return null;
                }
                finally
                {
                    monitor.Done();
                }
            }, new object(), null);
        }
        /// <summary>
        /// DataContext is set before the controls are enabled and the events subscribed, so
        /// bindings and handlers find editorData already in place.
        /// </summary>
        internal void InitializeData(ComponentEditorData data)
        {
            this.DataContext = data;
            this.editorData = data; //Keep track of the editor documents etc            
            this.DataLoadedEnableControls();
            initialized = true;
            this.SetupSubscriptions();
        }

        /// <summary>
        /// The details group stays disabled until InitializeData enables it through
        /// DataLoadedEnableControls.
        /// </summary>
        internal void DisableControlsAtStartup()
        {
            this._Details_Group_Box.IsEnabled = false;
        }

        private void ComponentOwnerChanged(object sender, ChangeComponentOwnerOperationEventArgs e)
        {
            // A reload happens only when the event names this component by ItemId and reports an
            // owner different from the working copy's. If the owner already matches, nothing
            // reloads. A null component is ignored.
            if (e.component != null && !e.component.Owner.Equals(editorData.ComponentWorkingCopy.Owner) &&
                editorData.ComponentId.Equals(e.component.ItemId))
            {
                this.RefreshComponents();
            }
        }
        private void ComponentAccessChanged(object sender, ChangeComponentAccessOperationEventArgs e)
        {
            // Same test as the owner handler, but it compares the visibility instead of the owner.
            if (e.component != null && !e.component.Visibility.Equals(editorData.ComponentWorkingCopy.Visibility) &&
                editorData.ComponentId.Equals(e.component.ItemId))
            {
                this.RefreshComponents();
            }
        }
        private void DataLoadedEnableControls()
        {
            this._Details_Group_Box.IsEnabled = true;
        }

        /// <summary>
        /// Changes the owner, and with it the access scope, since each kind of owner picked implies
        /// a visibility. Cancelling either the confirmation or the picker leaves editorData
        /// unchanged.
        /// </summary>
        private void _Button_User_Browse_Click(object sender, RoutedEventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "ComponentEditOverViewTab: Entering _Button_User_Browse_Click");
            if (DisplayMessageIfNotLoggedIn()) 
                return;

            string ownerName = null;
            string msg = ScmUILibrary_VSResources.CONFIRM_CHANGE_COMPONENT_OWNER_MESSAGE;
            // OK is passed as the default result of the confirmation box.
            MessageBoxResult result = MessageDialog.OkCancel(this, ScmUILibrary_VSResources.CHANGE_COMPONENT_OWNERSHIP_TITLE,
                msg, MessageBoxResult.OK);
            if (result == MessageBoxResult.OK)
            {
                ComponentOwnerPickerDialog dialog = new ComponentOwnerPickerDialog(this, editorData.Repository); 

                SourceArtifactVisibility newVisibility = null;
                ComponentOwnerWorkingCopy newOwner = null;
                if (WPFUtil.ShowModalDialog(dialog) == true)
                {
                    // Both flags are set before the branch on the picked owner, so any accepted
                    // pick counts as an owner and visibility change.
                    editorData.VisibilityChanged = true;
                    editorData.OwnerChanged = true;
                    // The picker is read in order: contributor, then team area, then project area
                    // as the fallback.
                    if (dialog.SelectedContributor != null)
                    {
                        ContributorDTO contDto = dialog.SelectedContributor;
                        editorData.NewOwnerId = contDto.ItemId;
                        editorData.OwnerType = FilesystemClient.CONTRIBUTOR;
                        ownerName = contDto.Name;
                        // Private Access
                        newVisibility = new SourceArtifactVisibility(VisibilityData.PRIVATE_SCOPE, null);
                        newOwner = new ComponentOwnerWorkingCopy(editorData.NewOwnerId, ownerName);
                        editorData.OwningContributor = new ContributorWorkingCopy(newOwner.OwnerId, editorData.Repository);
                        
                    }
                    else if (dialog.SelectedTeamArea != null)
                    {
                        TeamAreaWorkingCopy teamArea = dialog.SelectedTeamArea;
                        editorData.NewOwnerId = teamArea.ItemId;
                        editorData.OwnerType = FilesystemClient.TEAM_AREA;
                        ownerName = teamArea.Name;
                        newOwner = new ComponentOwnerWorkingCopy(editorData.NewOwnerId, ownerName, FilesystemClient.TEAM_AREA);
                        // A restricted team area gets team-area-owned private scope. Otherwise the
                        // scope is project-wide, keyed on the ItemId of the team area's parent.
                        if (dialog.RestrictedToTeamArea)
                        {
                            newVisibility = new SourceArtifactVisibility(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE, null);
                        }
                        else
                        {
                            //Project Scope
                            newVisibility = new SourceArtifactVisibility(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE,
                                dialog.SelectedTeamArea.Parent.DTO.ItemId);
                        }
                        editorData.OwningTeamArea = teamArea;
                    }
                    else 
                    { 
                        // Reached when neither a contributor nor a team area was picked; the
                        // project area is then used as both owner and scope key.
                        ProjectAreaWorkingCopy projArea =dialog.SelectedProjectArea;
                        editorData.NewOwnerId = projArea.DTO.ItemId;
                        editorData.OwnerType = FilesystemClient.PROJECT_AREA;
                        ownerName = projArea.DTO.Name;
                        newVisibility = new SourceArtifactVisibility(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE,
                            dialog.SelectedProjectArea.DTO.ItemId);
                        newOwner = new ComponentOwnerWorkingCopy(editorData.NewOwnerId, ownerName, FilesystemClient.PROJECT_AREA);
                        editorData.OwningProjectArea = projArea;
                    }
                    // Cleared because the new owner's id now sets the project-area restriction,
                    // not an earlier pick from the access dialog.
                    editorData.NewProjectAreaScope = null; //New Owners Ids Control the project area restrictions
                    // A new working copy replaces the old one. It keeps the component id and name
                    // and carries the new visibility and owner.
                    editorData.ComponentWorkingCopy = new ComponentWorkingCopy(editorData.Repository, editorData.ComponentId,
                        editorData.ComponentName, newVisibility, newOwner);
                    // No project-area name is passed here, unlike the access handler, which passes
                    // the name chosen in its dialog.
                    controller.SetDisplayComponentVisibility(editorData.ComponentWorkingCopy.Visibility, null);
                    
                    controller.RaisePageDirty(sender, e);
                }
            }
            RTCTrace.Msg(TraceLevel.Verbose, "ComponentEditOverViewTab: Exiting _Button_User_Browse_Click");
        }

        /// <summary>
        /// Changes only the access scope and keeps the current owner.
        /// </summary>
        private void _Button_Change_Visibility_Click(object sender, RoutedEventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "ComponentEditOverViewTab: Entering _Button_Change_Visibility_Click");
            if (DisplayMessageIfNotLoggedIn()) 
                return;

            ComponentWorkingCopy component = editorData.ComponentWorkingCopy;
            VisibilityData visData = new VisibilityData();
            visData.Visibility = component.Visibility;
            // VisibilityData is seeded from the current working copy, and the user's connected
            // project areas become the choices.
            visData.ProjectAreaScope = component.ProjectAreaIdForVisibility;
            List<ProjectAreaWorkingCopy> projectAreas = ProcessClient.DefaultInstance.GetConnectedProjectAreas(editorData.Repository);
            visData.ProjectAreasInScope.AddRange(projectAreas);

            // These two scopes come from a process-area or team-area owner set through the owner
            // picker. For them the user gets an info message and nothing is changed.
            if (visData.Visibility.Equals(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE) ||
                visData.Visibility.Equals(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE))
            {
                MessageDialog.Info(this, ScmUILibrary_VSResources.CANNOT_CHANGE_ACCESS_CONTROL_TITLE, ScmUILibrary_VSResources.CANNOT_CHANGE_COMPONENT_ACCESS_MESSAGE);
                RTCTrace.Msg(TraceLevel.Verbose, "ComponentEditOverViewTab: Exiting _Button_Change_Visibility_Click");
                return;
            }
            ComponentPermissionDialog dialog = new ComponentPermissionDialog(this, visData);
            // Run the dialog
            WPFUtil.ShowModalDialog(dialog);
            // visData is read back after the dialog closes, so the values the dialog left in it
            // are treated as the user's choice.
            if (dialog.DialogResult == true)
            {
                bool isChanged = false;
                // A change is either a different visibility or, when a project-area id already
                // exists, a different id. If the current id is null, only a visibility difference
                // counts. Example: private scope becoming project scope on area P is caught by the
                // visibility test.
                if (component.Visibility != null && !component.Visibility.Equals(visData.Visibility))
                {
                    isChanged = true;
                }
                if (component.ProjectAreaIdForVisibility != null)
                {
                    //Project Area Scope Information
                    if (!component.ProjectAreaIdForVisibility.Equals(visData.ProjectAreaScope))
                    {
                        isChanged = true;
                    }
                }
                if (isChanged)
                {
                    string newVisibility = visData.Visibility;
                    // Recording the chosen scope lets the saved change carry the project area.
                    // OwnerChanged is left as it was.
                    editorData.NewProjectAreaScope = visData.ProjectAreaScope;
                    editorData.VisibilityChanged = true;
                    //Save the component information
                    SourceArtifactVisibility sourceInfo = new SourceArtifactVisibility(newVisibility, editorData.NewProjectAreaScope);
                    // The rebuilt working copy reuses the existing owner, so only the visibility
                    // differs from the previous copy.
                    editorData.ComponentWorkingCopy = new ComponentWorkingCopy(editorData.Repository, editorData.ComponentId, editorData.ComponentName,
                        sourceInfo, editorData.ComponentWorkingCopy.Owner);
                    this.controller.SetDisplayComponentVisibility(editorData.ComponentWorkingCopy.Visibility, visData.ProjectAreaName);
                    controller.RaisePageDirty(sender, e);
                }
            }
            RTCTrace.Msg(TraceLevel.Verbose, "ComponentEditOverViewTab: Exiting _Button_Change_Visibility_Click");
        }

        /// <summary>
        /// Returns true after showing an error when the repository is null or not logged in.
        /// Callers then return without changing anything.
        /// </summary>
        private bool DisplayMessageIfNotLoggedIn()
        {
            RTCTrace.Msg(TraceLevel.Verbose, "ComponentEditOverViewTab: Entering DisplayMessageIfNotLoggedIn");
            if ((editorData.Repository != null && editorData.Repository.State != TeamRepositoryState.STATE_LOGGED_IN) ||
                editorData.Repository == null)
            {
                // The error text gets an empty repository name when there is no repository.
                string repositoryName = String.Empty;
                if (editorData.Repository != null)
                {
                    repositoryName = editorData.Repository.ConnectionInfo.Name;
                }
                MessageDetails detail = new MessageDetails(
                    string.Format(ScmUILibrary_VSResources.REPOSITORY_NOT_LOGGED_IN_ERROR, repositoryName),
                    ScmUILibrary_VSResources.REPOSITORY_NOT_LOGGED_IN_ERROR_MessageId,
                    ScmUILibrary_VSResources.REPOSITORY_NOT_LOGGED_IN_ERROR_UserAction,
                    ScmUILibrary_VSResources.REPOSITORY_NOT_LOGGED_IN_ERROR_UserExplanation,
                    ProductHelpUtil.HelpPage.WORKSPACE_LOCAL_CREATE);
                MessageDialog.Error(this, CommonMessages.ERROR_TITLE, detail);
                return true;
            }
            // The exit trace is written only on the logged-in path; the error path returns before
            // reaching it.
            RTCTrace.Msg(TraceLevel.Verbose, "ComponentEditOverViewTab: Exiting DisplayMessageIfNotLoggedIn");
            return false;
        }
        /// <summary>
        /// Dispatcher.Invoke runs the change synchronously on the control's UI thread, so this can
        /// be called from a background thread and returns once the panel is disabled.
        /// </summary>
        internal void DisableEditorTab()
        {
            RTCTrace.Msg(TraceLevel.Verbose, "ComponentEditOverViewTab: Entering DisableEditorTab");
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)delegate()
                {
                    _Overview_DockPanel.IsEnabled = false;
                });
            }
            RTCTrace.Msg(TraceLevel.Verbose, "ComponentEditOverViewTab: Exiting DisableEditorTab");
        }
        /// <summary>
        /// Same pattern as DisableEditorTab, turning the panel back on.
        /// </summary>
        internal void EnableEditorTab()
        {
            RTCTrace.Msg(TraceLevel.Verbose, "ComponentEditOverViewTab: Entering EnableEditorTab");
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)delegate()
                {
                    _Overview_DockPanel.IsEnabled = true;
                });
            }
            RTCTrace.Msg(TraceLevel.Verbose, "ComponentEditOverViewTab: Exiting EnableEditorTab");
        }
        private void ComponentRenamed(object sender, ComponentOperationEventArgs e)
        {
            // Only the first component in the event is examined. The editor's name updates when
            // that component has this ItemId and a different name.
            if (e.components != null && !e.components[0].Name.Equals(editorData.ComponentName) &&
                    (editorData.ComponentId.Equals(e.components[0].ItemId)) )
            {
                editorData.ComponentName = e.components[0].Name;
                // The controller is told to sync the caption, so the new name can appear on the
                // editor.
                this.controller.SyncCaptionName();
            }
        }
        /// <summary>
        /// The mediator is a shared default instance, so it keeps references to these handlers, and
        /// this control with them, until RemoveSubscriptions runs.
        /// </summary>
        private void SetupSubscriptions()
        {
            ScmEventMediator.DefaultInstance.ComponentRenamed += new EventHandler<ComponentOperationEventArgs>(this.ComponentRenamed);
            ScmEventMediator.DefaultInstance.ComponentAccessChanged += new EventHandler<ChangeComponentAccessOperationEventArgs>(this.ComponentAccessChanged);
            ScmEventMediator.DefaultInstance.ComponentOwnerChanged += new EventHandler<ChangeComponentOwnerOperationEventArgs>(this.ComponentOwnerChanged);
        }
        private void RemoveSubscriptions()
        {
            // Removing with new delegate instances works because delegates with the same target
            // and method compare equal.
            ScmEventMediator.DefaultInstance.ComponentRenamed -= new EventHandler<ComponentOperationEventArgs>(this.ComponentRenamed);
            ScmEventMediator.DefaultInstance.ComponentAccessChanged -= new EventHandler<ChangeComponentAccessOperationEventArgs>(this.ComponentAccessChanged);
            ScmEventMediator.DefaultInstance.ComponentOwnerChanged -= new EventHandler<ChangeComponentOwnerOperationEventArgs>(this.ComponentOwnerChanged);
        }
        /// <summary>
        /// Must be called when the editor closes, so the shared mediator stops calling into this
        /// tab.
        /// </summary>
        internal void Cleanup()
        {
            this.RemoveSubscriptions();
        }
    }
}
