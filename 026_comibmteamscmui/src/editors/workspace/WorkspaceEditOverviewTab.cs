/*
 * Drives the overview tab of the workspace and stream editor: it binds a WorkspaceEditorData
 * object to the repository picker, the owner and visibility controls, the component list and the
 * flow-target list. The owning controller must be passed through the controller constructor, and
 * InitializeData must then run once before any handler fires, since nearly every handler reads
 * editorData and controller. User actions record pending edits in editorData.ComponentChanges or
 * FlowTargetChanges, update the bound list sources, and call controller.RaisePageDirty so the
 * controller knows there are unsaved edits. Events from ScmEventMediator are matched against this
 * editor's repository and workspace, or against eventsKey. Matching events either update the lists
 * directly or start a component refresh through an OperationRunner.
 */
namespace com.ibm.team.scm.ui.editors.workspace
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using com.ibm.team.filesystem.client;
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.dialogs;
    using com.ibm.team.foundation.ui.wizards;
    using com.ibm.team.foundation.ui.wpf;
    using com.ibm.team.process.client.internalimpl;
    using com.ibm.team.process.common;
    using com.ibm.team.process.ui;
    using com.ibm.team.process.ui.authentication;
    using com.ibm.team.process.ui.dialogs;
    using com.ibm.team.process.ui.dialogs.processareapicker;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.common;
    using com.ibm.team.repository.Items;
    using com.ibm.team.scm.common;
    using com.ibm.team.scm.common.editors;
    using com.ibm.team.scm.common.events;
    using com.ibm.team.scm.common.wrappers;
    using com.ibm.team.scm.ui.dialogs;
    using com.ibm.team.scm.ui.filebrowser;
    using com.ibm.team.scm.ui.filebrowser.handlers;
    using com.ibm.team.scm.ui.filebrowser.view;
    using com.ibm.team.scm.ui.itemssources;
    using com.ibm.team.scm.ui.resources;
    using com.ibm.team.scm.ui.tooldialogs;
    using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
    using com.ibm.team.scm.ui.wizards;
    using com.ibm.team.scm.ui.wizards.loadrepositoryworkspace;
    using com.ibm.team.scm.ui.wizards.workspace;
    using Microsoft.VisualStudio.Shell;

    /**
     * Interaction logic for WorkspaceEditOverviewTab.xaml
     */
    public partial class WorkspaceEditOverviewTab : UserControl
    {
        /// <summary>
        /// The data model shared with the controller and the XAML bindings. It is assigned only in
        /// InitializeData, so until then it is null and the handlers that dereference it cannot run
        /// safely.
        /// </summary>
        private WorkspaceEditorData editorData;
        /// <summary>
        /// Assigned only by the controller constructor. InitializeData and most handlers read
        /// controller.NewFlag, Loaded or IsEditorDirty, so an instance made with the parameterless
        /// constructor alone has no controller to read them from.
        /// </summary>
        private WorkspaceEditViewController controller;
        /// <summary>
        /// Passed to AddComponentWizardController when the add wizard opens, and compared with
        /// e.eventsKey in the three "added in editor" handlers.
        /// </summary>
        private string eventsKey;
        /// <summary>
        /// Becomes true only after every fill step in InitializeData has run.
        /// _ComboBox_Repository_SelectionChanged uses it to tell selections made while the combo
        /// box is being filled apart from selections the user makes. In a new editor NewFlag is
        /// honoured anyway.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// False until the stream visibility combo box reports its first selection in an existing
        /// editor. That first selection only syncs editorData.StreamVisibility, and every later one
        /// can mark the page dirty.
        /// </summary>
        private bool initializedStreamVisibility;
        /// <summary>
        /// Rebuilt from the list box on every selection change. OnSelectFlowTarget reads element 0
        /// when exactly one item is selected.
        /// </summary>
        private List<ListBox_FlowTargetDetailItem> selectedFlowTargets = new List<ListBox_FlowTargetDetailItem>();
        /// <summary>
        /// Rebuilt from _ListBox_Components.SelectedItems each time OnSelectComponent runs, so it
        /// always mirrors the current selection.
        /// </summary>
        private List<ListBox_ComponentDetailItem> selectedComponents = new List<ListBox_ComponentDetailItem>();

        /// <summary>
        /// The controller constructor chains to this one through this(), so every instance has its
        /// key before InitializeComponent runs.
        /// </summary>
        public WorkspaceEditOverviewTab()
        {
            // eventsKey is unique per overview tab and is the only filter the three "added in
            // editor" handlers apply to mediator events, so each tab applies only the components
            // added from its own wizard.
            eventsKey = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Binds the data, fills every control from it, then subscribes to change notifications.
        /// The handlers are only attached at the end, so none of them fire while the controls are
        /// being filled. Each call adds the subscriptions again, so the tab expects a single call.
        /// </summary>
        internal void InitializeData(WorkspaceEditorData data)
        {
            // Setting DataContext lets the XAML bindings on the tab resolve against the same
            // object that the handlers mutate through editorData.
            DataContext = data;
            editorData = data;

            // Enable tab components
            DataLoadedEnableControls();

            // Sets ItemsSource on the repository combo box and selects the entry matching
            // editorData.Repository. This raises SelectionChanged while initialized is still
            // false.
            FillInRepositoryData();

            // Chooses the stream visibility index from editorData.StreamVisibility before the user
            // can interact with the combo box.
            FillInStreamVisibilityData();

            FillInComponentData();

            FillInFlowTargetData();

            // For a new stream, this overrides the selection made by FillInRepositoryData with
            // InitialRepositoryForNewStream, provided that value is not null.
            if (controller.NewFlag)
            {
                this.SetInitialRepositoryForNewStream(editorData.InitialRepositoryForNewStream);
            }

            // From here on, repository selection changes are treated as user-initiated, even in an
            // editor that already exists.
            initialized = true;

            // attach collection changed listener
            data.ComponentListSource.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ComponentListSource_CollectionChanged);
            // Both list sources are observed, so any add, remove or reset is followed by an
            // Items.Refresh of the matching list box.
            data.FlowTargetListSource.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(FlowTargetListSource_CollectionChanged);

            // Register to listen for changes to the data objects.

            controller.ComponentAddedInEditor += Components_Added;
            // The three "added in editor" events are raised for every open editor, and each
            // handler drops the events whose eventsKey is not this tab's key.
            ScmEventMediator.DefaultInstance.BaselinedComponentAddedInEditor += BaselinedComponentAddedInEditor;
            ScmEventMediator.DefaultInstance.SnapshotAddedInEditor += SnapshotAddedInEditor;
            ScmEventMediator.DefaultInstance.WorkspaceComponentsAddedInEditor += WorkspaceComponentsAddedInEditor;

            // These five events go to the RefreshComponents overloads. Each overload checks
            // whether the change touches a component this editor already holds, and only then
            // reloads.
            ScmEventMediator.DefaultInstance.ComponentDeleted += new System.EventHandler<ComponentOperationEventArgs>(RefreshComponents);
            ScmEventMediator.DefaultInstance.ComponentAccessChanged += new System.EventHandler<ChangeComponentAccessOperationEventArgs>(RefreshComponents);
            ScmEventMediator.DefaultInstance.ComponentOwnerChanged += new System.EventHandler<ChangeComponentOwnerOperationEventArgs>(RefreshComponents);
            ScmEventMediator.DefaultInstance.ComponentCreated += new System.EventHandler<ComponentOperationEventArgs>(RefreshComponents);
            ScmEventMediator.DefaultInstance.ComponentRenamed += new System.EventHandler<ComponentOperationEventArgs>(RefreshComponents);

            // Refresh events are matched on the repository and on the workspace or stream item id.
            // A match reloads the component list through the background refresh.
            ScmEventMediator.DefaultInstance.WorkspaceRefreshed += new System.EventHandler<WorkspaceOperationEventArgs>(WorkspaceRefreshed);
            ScmEventMediator.DefaultInstance.StreamRefreshed += new System.EventHandler<StreamOperationEventArgs>(StreamRefreshed);

            // Rename events copy the new name into editorData.Workspace and ask the controller to
            // update the editor caption.
            ScmEventMediator.DefaultInstance.WorkspaceRenamed += new System.EventHandler<WorkspaceOperationEventArgs>(WorkspaceRenamed);
            ScmEventMediator.DefaultInstance.StreamRenamed += new System.EventHandler<StreamOperationEventArgs>(StreamRenamed);

            // The login button is shown only while creating a new workspace or stream.
            // CheckForLogin enables it only when a repository is chosen and that repository is not
            // logged in.
            if (controller.NewFlag)
            {
                _Button_Login.Visibility = Visibility.Visible;
                this.CheckForLogin();
            }

            // The load check box stays disabled until OnClickAddComponentButton opens the
            // add-component wizard, which sets this back to true.
            editorData.LoadCheckBoxEnabled = false;
        }

        /// <summary>
        /// Disable the whole editor tab. This is used when the
        /// editor is in the process of updating in the background. We do this instead
        /// of locking the pane to allow the user to drag other windows over.
        /// </summary>
        internal void DisableEditorTab()
        {
            // Dispatcher.Invoke runs the delegate synchronously on the UI thread, so a background
            // worker may call this and it returns only after the panel is disabled.
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
                {
                    this._Overview_DockPanel.IsEnabled = false;
                }));
            }
        }

        /// <summary>
        /// Re-enable the whole editor tab
        /// </summary>
        internal void EnableEditorTab()
        {
            // This mirrors DisableEditorTab: it re-enables the dock panel on the UI thread and
            // blocks the caller until that is done.
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
                {
                    this._Overview_DockPanel.IsEnabled = true;
                }));
            }
        }

        /// <summary>
        /// Items.Refresh regenerates the list box view from FlowTargetListSource after each
        /// collection change.
        /// </summary>
        private void FlowTargetListSource_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this._ListBox_FlowTargets.Items.Refresh();
        }

        /// <summary>
        /// This does the same as the flow-target handler, but for ComponentListSource and the
        /// component list box.
        /// </summary>
        private void ComponentListSource_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this._ListBox_Components.Items.Refresh();
        }

        /// <summary>
        /// The controller is stored before InitializeComponent. This means any XAML event raised
        /// while the components load already sees a non-null controller, although editorData is
        /// still null at that point.
        /// </summary>
        public WorkspaceEditOverviewTab(WorkspaceEditViewController controller) : this()
        {
            this.controller = controller;
            InitializeComponent();
        }

        /// <summary>
        /// A new, unsaved editor has a null Workspace and ignores every refresh. Otherwise both the
        /// repository and e.streamId must match before the component list is reloaded.
        /// </summary>
        private void StreamRefreshed(object sender, StreamOperationEventArgs e)
        {
            if (editorData.Workspace != null && new RepositoryComparer().Equals(e.repository, editorData.Repository)
                && editorData.Workspace.ItemId.Equals(e.streamId))
            {// changes are for me

                this.RefreshComponents();
            }
        }

        /// <summary>
        /// The rename is matched on e.stream's repository and DTO item id. Only the in-memory name
        /// changes, and SyncCaptionName then updates the caption from it.
        /// </summary>
        private void StreamRenamed(object sender, StreamOperationEventArgs e)
        {
            if (editorData.Workspace != null && new RepositoryComparer().Equals(e.stream.Repository, editorData.Repository)
                && editorData.Workspace.ItemId.Equals(e.stream.DTO.ItemId))
            {// changes are for me

                editorData.Workspace.Name = e.stream.DTO.Name;
                this.controller.SyncCaptionName();
            }
        }

        /// <summary>
        /// This matches on e.workspace.Parent as the repository and on the DTO item id, then
        /// reloads components the same way StreamRefreshed does.
        /// </summary>
        private void WorkspaceRefreshed(object sender, WorkspaceOperationEventArgs e)
        {
            if (editorData.Workspace != null && new RepositoryComparer().Equals(e.workspace.Parent, editorData.Repository)
                && editorData.Workspace.ItemId.Equals(e.workspace.DTO.ItemId))
            {// changes are for me

                this.RefreshComponents();
            }
        }

        /// <summary>
        /// The workspace counterpart of StreamRenamed, matched on the parent repository and the DTO
        /// item id.
        /// </summary>
        private void WorkspaceRenamed(object sender, WorkspaceOperationEventArgs e)
        {
            if (editorData.Workspace != null && new RepositoryComparer().Equals(e.workspace.Parent, editorData.Repository)
                && editorData.Workspace.ItemId.Equals(e.workspace.DTO.ItemId))
            {// changes are for me

                editorData.Workspace.Name = e.workspace.DTO.Name;
                this.controller.SyncCaptionName();
            }
        }

        /// <summary>
        /// Owner changes are relevant only if the changed component is already among
        /// editorData.ExistingComponents in the same repository.
        /// </summary>
        private void RefreshComponents(object sender, ChangeComponentOwnerOperationEventArgs e)
        {
            if (NeedToRefreshComponents(e.repository, e.component))
            {
                this.RefreshComponents();
            }
        }

        /// <summary>
        /// Access changes use the same relevance test as owner changes.
        /// </summary>
        private void RefreshComponents(object sender, ChangeComponentAccessOperationEventArgs e)
        {
            if (NeedToRefreshComponents(e.repository, e.component))
            {
                this.RefreshComponents();
            }
        }

        /// <summary>
        /// Returns true only when the repository matches and one of ExistingComponents has the same
        /// ItemId. For example, with existing ids A and B, a change to B returns true after two
        /// comparisons, and a change to C returns false. A different repository returns false
        /// without scanning, and so does an empty list.
        /// </summary>
        private bool NeedToRefreshComponents(ITeamRepository repository, ComponentWorkingCopy component)
        {
            bool componentExistsInTable = false;

            if (new RepositoryComparer().Equals(repository, editorData.Repository))
            {// changes are for the repository the editor is using

                List<ComponentWorkingCopy> listOfComponents = editorData.ExistingComponents;
                foreach (ComponentWorkingCopy existingComponent in listOfComponents)
                {
                    if (existingComponent.ItemId.Equals(component.ItemId))
                    {// changes are for me
                        componentExistsInTable = true;
                        break;
                    }
                }
            }
            return componentExistsInTable;
        }

        /// <summary>
        /// Handles delete, create and rename events. When the event carries an editor context, the
        /// editor that raised it is skipped because it updates itself, and a dirty editor is
        /// skipped so a reload does not overwrite unsaved edits.
        /// </summary>
        private void RefreshComponents(object sender, ComponentOperationEventArgs e)
        {
            if (e.optionalEditorContext)
            {
                if ((editorData.Workspace != null) && (e.workspace != null) && editorData.Workspace.ItemId.Equals(e.workspace.ItemId))
                {// The edit context is for this editor - skipping refresh of components as this editor will update itself

                    return;
                }
                if (controller.IsEditorDirty)
                {// the current editor is dirty - skipping the refresh of components as this can overlay changes already made in the editor

                    return;
                }
            }
          
            bool componentExistsInTable = false;

            // For each existing component, e.components is checked first. e.componentIds is
            // checked only when e.components is empty, and when both are empty nothing matches.
            // For example, existing components A and B, with componentIds [B] and no components,
            // match on B and trigger one refresh.
            if (new RepositoryComparer().Equals(e.repository, editorData.Repository))
            {// changes are for the repository the editor is using

                List<ComponentWorkingCopy> listOfComponents = editorData.ExistingComponents;
                foreach (ComponentWorkingCopy existingComponent in listOfComponents)
                {
                    if (e.components.Count > 0)
                    {
                        foreach (ComponentWorkingCopy changedComponent in e.components)
                        {
                            if (existingComponent.ItemId.Equals(changedComponent.ItemId))
                            {// changes are for me
                                componentExistsInTable = true;
                                break;
                            }
                        }
                        if (componentExistsInTable)
                        {
                            break;
                        }
                    }
                    else if (e.componentIds.Count > 0)
                    {
                        foreach (string changedComponentId in e.componentIds)
                        {
                            if (existingComponent.ItemId.Equals(changedComponentId))
                            {// changes are for me
                                componentExistsInTable = true;
                                break;
                            }
                        }
                        if (componentExistsInTable)
                        {
                            break;
                        }
                    }
                }
                if (componentExistsInTable)
                {
                    this.RefreshComponents();
                }
            }
        }

        /// <summary>
        /// Reloads the workspace components through an OperationRunner. The monitor is given 100
        /// units: 10 are reported at once and 80 are handed to
        /// controller.RefreshWorkspaceComponents through a SubProgressMonitor. The finally block
        /// calls Done even if the refresh throws. The delegate's input is an unused new object, and
        /// its result is null.
        /// </summary>
        private void RefreshComponents()
        {
            OperationRunner<object, object> refreshOperation = new OperationRunner<object, object>(
                            new HiddenProgressViewer());
            refreshOperation.Run(delegate(object input, IProgressMonitor monitor)
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_COMPONENTS_MESSAGE, 100);
                try
                {
                    monitor.Worked(10);
                    controller.RefreshWorkspaceComponents(new SubProgressMonitor(monitor, 80));
                    return null;
                }
                finally
                {
                    monitor.Done();
                }
            }, new object(), null);
        }

        /// <summary>
        /// This only changes the button for new editors. A null repository disables it as well,
        /// since there is nothing to log in to.
        /// </summary>
        private void CheckForLogin()
        {
            if (controller.NewFlag)
            {
                if (editorData.Repository != null && editorData.Repository.State != TeamRepositoryState.STATE_LOGGED_IN)
                {
                    _Button_Login.IsEnabled = true;
                }
                else
                {
                    _Button_Login.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Returns true, after showing an error, when no repository is chosen or the chosen one is
        /// not logged in, and callers then abort. With a null repository the message is formatted
        /// with an empty repository name.
        /// </summary>
        private bool DisplayMessageIfNotLoggedIn()
        {
            if ((editorData.Repository != null && editorData.Repository.State != TeamRepositoryState.STATE_LOGGED_IN)
                || (editorData.Repository == null))
            {
                string repoName = string.Empty;
                if (editorData.Repository != null)
                {
                    repoName = editorData.Repository.ConnectionInfo.Name;
                }
                MessageDialog.Error(this, SCMUILibraryResources.ERROR_TITLE, string.Format(SCMUILibraryResources.REPOSITORY_NOT_LOGGED_IN_ERROR, repoName));
                return true;
            }

            return false;
        }

        /// <summary>
        /// After the login attempt the state is checked again. If the login did not succeed, the
        /// button stays enabled so the user can retry.
        /// </summary>
        private void OnClickLogin(object sender, RoutedEventArgs e)
        {
            if (editorData != null)
            {
                RepositoryConnectionUtils.Login(this, editorData.Repository);
                if (editorData.Repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                {
                    _Button_Login.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Edits made before controller.Loaded are ignored, so text set while the editor loads
        /// neither overwrites Description nor marks the page dirty. A null Text is stored as an
        /// empty string.
        /// </summary>
        private void WorkspaceDescriptionChanged(object sender, TextChangedEventArgs e)
        {
            if (controller.Loaded)
            {
                string description = this._TextBox_RepositoryWorkspaceDescription.Text;

                if (description == null)
                {
                    description = string.Empty; // convert null to empty string
                }
                this.editorData.Description = description;
                this.controller.RaisePageDirty(sender, e);
            }
        }

        /// <summary>
        /// Every matching entry is assigned in turn, so the last match wins. Setting SelectedItem
        /// raises _ComboBox_Repository_SelectionChanged, which in a new editor records the
        /// repository and marks the page dirty.
        /// </summary>
        internal void SetInitialRepositoryForNewStream(ITeamRepository teamRepository)
        {
             if (teamRepository == null)
            {
                return;
            }
            
            _ComboBox_Repository.ItemsSource = editorData.RepositoryListSource;

            foreach (ComboBox_RepositorySourceItem itm in editorData.RepositoryListSource)
            {
                if (new RepositoryComparer().Equals(itm.Handle, teamRepository))
                {
                    _ComboBox_Repository.SelectedItem = itm;
                }
            }
        }

        /// <summary>
        /// When editorData.Repository is null, no entry is selected. Either way the combo box is
        /// made non-editable, so only listed repositories can be chosen.
        /// </summary>
        private void FillInRepositoryData()
        {
            _ComboBox_Repository.ItemsSource = editorData.RepositoryListSource;

            if (editorData.Repository != null)
            {
                foreach (ComboBox_RepositorySourceItem itm in editorData.RepositoryListSource)
                {
                    if (new RepositoryComparer().Equals(itm.Handle, editorData.Repository))
                    {
                        _ComboBox_Repository.SelectedItem = itm;
                    }
                }
            }

            _ComboBox_Repository.IsEditable = false;
        }

        /// <summary>
        /// Swaps the read-only visibility text for the combo box and hides the change-visibility
        /// button, so stream visibility is chosen directly from the process-area entries.
        /// </summary>
        internal void ShowStreamVisibilityControls()
        {
            _Button_Change_Visibility.Visibility = Visibility.Collapsed;

            // hide text block; show combobox
            _TextBlock_Visibility.Visibility = Visibility.Collapsed;
            _TextBlock_Visibility_Label.Visibility = Visibility.Visible;
            _ComboBox_Stream_Visiblity.Visibility = Visibility.Visible; // Shows team area defined stream visibility values
        }

        /// <summary>
        /// Chooses the explanatory text for the component and flow-target sections, depending on
        /// whether the editor shows a stream or a workspace.
        /// </summary>
        internal void SetComponentAndFlowTargetLabels(bool isStream)
        {
            if (isStream)
            {
                this._Text_Block_ComponentMessage.Text = SCMUILibraryResources.STREAM_COMPONENT_MESSAGE_IN_EDITOR;
                this._Text_Block_FlowTargetMessage.Text = SCMUILibraryResources.STREAM_FLOW_TARGET_MESSAGE_IN_EDITOR;
            }
            else
            {
                this._Text_Block_ComponentMessage.Text = SCMUILibraryResources.WORKSPACE_COMPONENT_MESSAGE_IN_EDITOR;
                this._Text_Block_FlowTargetMessage.Text = SCMUILibraryResources.WORKSPACE_FLOW_TARGET_MESSAGE_IN_EDITOR;
            }
        }

        /// <summary>
        /// Disables every action button. DataLoadedEnableControls later enables only the add, new,
        /// owner and visibility buttons. The remove, rename, edit and set buttons are enabled by
        /// the two selection handlers.
        /// </summary>
        internal void DisableControlsAtStartup()
        {
            _Button_Change_Visibility.IsEnabled = false;
            _Button_User_Browse.IsEnabled = false;

            this._Button_ChangeComponentOwner.IsEnabled = false;
            this._Button_AddComponent.IsEnabled = false;

            this._Button_AddFlowTarget.IsEnabled = false;
            this._Button_EditFlowTarget.IsEnabled = false;
            this._Button_NewComponent.IsEnabled = false;
            this._Button_RemoveComponent.IsEnabled = false;
            this._Button_RemoveFlowTarget.IsEnabled = false;
            this._Button_RenameComponent.IsEnabled = false;
            this._Button_SetCurrentFlowTarget.IsEnabled = false;
            this._Button_SetDefaultFlowTarget.IsEnabled = false;
            this._Button_ShowFiles.IsEnabled = false;
        }

        /// <summary>
        /// The repository combo box is enabled only for new editors, so an existing workspace or
        /// stream cannot be moved to another repository here.
        /// </summary>
        private void DataLoadedEnableControls()
        {
            _Button_Change_Visibility.IsEnabled = true;
            _Button_User_Browse.IsEnabled = true;

            this._Button_NewComponent.IsEnabled = true;
            this._Button_AddComponent.IsEnabled = true;

            this._Button_AddFlowTarget.IsEnabled = true;

            if (controller.NewFlag)
            {
                this._ComboBox_Repository.IsEnabled = true;
            }
        }

        /// <summary>
        /// For streams, the owner is a project area or a team area picked from a process-area
        /// dialog, and the visibility choices are rebuilt to match. For workspaces, the owner is a
        /// single contributor. A cancelled dialog leaves both selections null, so nothing changes.
        /// </summary>
        private void OnBrowseOwnerClicked(object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }
            if (editorData.IsStream)
            {
                ProcessAreaPickerDialog pickerDialog = new ProcessAreaPickerDialog(this.Parent, editorData.Repository, true);
                WPFUtil.ShowModalDialog(pickerDialog);

                ProjectAreaWorkingCopy selectedProjectArea = null;
                TeamAreaWorkingCopy selectedTeamArea = null;

                if (pickerDialog.DialogResult == true)
                {
                    selectedProjectArea = pickerDialog.SelectedProjectArea;
                    selectedTeamArea = pickerDialog.SelectedTeamArea;
                }

                if (selectedTeamArea != null)
                {// Changing to a team area is allowed from a project area or a team area owned stream regardless of visibility settings
                 // It is allowed on new streams - either to set them initially to a team area or to reset from a project area to a team area

                    if ((editorData.OwningProjectArea != null) || (controller.NewFlag))
                    {// changing from project to team owned stream or creating new stream

                        // The team area replaces the project-area owner, and OwningProjectArea is
                        // cleared so that only one kind of owner is set.
                        editorData.OwningTeamArea = selectedTeamArea;
                        editorData.OwningProjectArea = null;
                        controller.RaisePageDirty(sender, e);
                    }
                    else if ((editorData.OwningTeamArea != null) && (!new TeamAreaComparer().Equals(selectedTeamArea, editorData.OwningTeamArea)))
                    {// changing from one team owned stream to another

                        editorData.OwningTeamArea = selectedTeamArea;
                        controller.RaisePageDirty(sender, e);
                    }

                    // The visibility list is rebuilt even when the owner did not change. Entry 0
                    // is the team area's parent project area and entry 1 is the team area.
                    editorData.StreamVisibilityListSource.Clear();

                    ComboBox_StreamVisibilitySourceItem selectedProjectAreaItem = new ComboBox_StreamVisibilitySourceItem(selectedTeamArea.Parent);
                    ComboBox_StreamVisibilitySourceItem selectedTeamAreaItem = new ComboBox_StreamVisibilitySourceItem(selectedTeamArea);
                    
                    editorData.StreamVisibilityListSource.Add(selectedProjectAreaItem);
                    editorData.StreamVisibilityListSource.Add(selectedTeamAreaItem);

                    // Project-scoped visibility maps to index 0, and any other non-null value maps
                    // to index 1, the team area. When StreamVisibility is null, the index is left
                    // as it was.
                    if (editorData.StreamVisibility != null)
                    {
                        if (editorData.StreamVisibility.Equals(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE))
                        {
                            editorData.SelectedStreamVisibilityIndex = 0;
                        }
                        else
                        {
                            editorData.SelectedStreamVisibilityIndex = 1;
                        }
                    }
                }
                else if (selectedProjectArea != null)
                {// Changing to a project area is allowed from a team area owned stream
                 // It is also allowed on new streams - either to set them initially to a project area or to reset from a team area to a project area

                    if ((editorData.OwningTeamArea != null) || (controller.NewFlag))
                    {// changing from team to project owned stream OR new stream

                        editorData.OwningProjectArea = selectedProjectArea;
                        editorData.OwningTeamArea = null;
                        controller.RaisePageDirty(sender, e);
                    }
                    else
                    {// changing from one project owned stream to another

                        if ((editorData.OwningProjectArea != null) && (!new ProjectAreaComparer().Equals(selectedProjectArea, editorData.OwningProjectArea)))
                        {
                            editorData.OwningProjectArea = selectedProjectArea;
                            controller.RaisePageDirty(sender, e);
                        }
                    }
                    // A project-area owner never coexists with a team-area owner, so the team area
                    // is cleared even on the branch that changed nothing.
                    editorData.OwningTeamArea = null;

                    editorData.StreamVisibilityListSource.Clear();
                    // With a project-area owner there is only one visibility choice, so the list
                    // holds that project area alone at index 0.
                    editorData.StreamVisibilityListSource.Add(new ComboBox_StreamVisibilitySourceItem(selectedProjectArea));
                    editorData.SelectedStreamVisibilityIndex = 0;
                }
            }
            else
            {// the workspace owner is a contributor only

                // The third argument is false, and the code below replaces the owner only when
                // exactly one contributor comes back.
                ContributorSelectionDialog d = new ContributorSelectionDialog(this, editorData.Repository, false, SCMUILibraryResources.SELET_USERS, SCMUILibraryResources.SELECT_A_USER_FROM_LIST);

                WPFUtil.ShowModalDialog(d);

                if (d.DialogResult == true)
                {
                    List<ContributorWorkingCopy> contributorList = d.GetSelectedContributors();
                    // The contributor is replaced only when exactly one is selected and it differs
                    // from the current owner; with no current owner, the picked one is set.
                    if (contributorList.Count == 1)
                    {
                        if ((editorData.OwningContributor == null) || (!contributorList[0].ItemId.Equals(editorData.OwningContributor.ItemId)))
                        {
                            editorData.OwningContributor = contributorList[0];
                            controller.RaisePageDirty(sender, e);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Applies only to workspaces; for streams, visibility is chosen from the combo box
        /// instead. The dialog edits a VisibilityData object seeded with the current visibility,
        /// the current scope and the project areas connected to this repository.
        /// </summary>
        private void OnClickChangeVisibilityButton(object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }
            if (!editorData.IsStream)
            {
                // load the wrapper with the options we need to use 
                VisibilityData visibilityData = new VisibilityData();
                visibilityData.Visibility = editorData.WorkspaceVisibility;
                visibilityData.ProjectAreaScope = editorData.ProjectAreaScope;
                List<ProjectAreaWorkingCopy> listOfProjectAreas = ProcessClient.DefaultInstance.GetConnectedProjectAreas(editorData.Repository);
                visibilityData.ProjectAreasInScope.AddRange(listOfProjectAreas);

                WorkspacePermissionDialog workspacePermissionDialog = new WorkspacePermissionDialog(this.Parent, visibilityData);

                WPFUtil.ShowModalDialog(workspacePermissionDialog);
                if (workspacePermissionDialog.DialogResult == true)
                {
                    // store result
                    if ((editorData.WorkspaceVisibility != null) && (!(editorData.WorkspaceVisibility.Equals(visibilityData.Visibility))))
                    {
                        controller.RaisePageDirty(sender, e);
                    }
                    if ((editorData.ProjectAreaScope != null) && (!(editorData.ProjectAreaScope.Equals(visibilityData.ProjectAreaScope))))
                    {
                        controller.RaisePageDirty(sender, e);
                    }

                    editorData.WorkspaceVisibility = visibilityData.Visibility;
                    // only set the project Area scope if the visibility is project scoped
                    if (!(visibilityData.Visibility.Equals(VisibilityData.CONTRIBUTOR_OWNED_PROJECT_SCOPE)))
                    {
                        editorData.ProjectAreaScope = null;
                    }
                    else
                    {
                        editorData.ProjectAreaScope = visibilityData.ProjectAreaScope;
                    }

                }
                // This flag is set whenever the dialog was shown for a workspace, whether the
                // result was accepted or not.
                editorData.VisibilityChanged = true;
            }
        }

        /// <summary>
        /// Maps the selected process-area entry to a stream visibility: a project area maps to
        /// PROCESS_AREA_OWNED_PROJECT_SCOPE and a team area to TEAM_AREA_OWNED_PRIVATE_SCOPE. An
        /// empty selection, or an entry without a handle, does nothing.
        /// </summary>
        private void _Stream_Visibility_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox_StreamVisibilitySourceItem selectedItem = _ComboBox_Stream_Visiblity.SelectedItem as ComboBox_StreamVisibilitySourceItem;

            VisibilityProcessArea selectedHandle = null;

            if (selectedItem != null)
            {
                selectedHandle = selectedItem.Handle;
            }

            if (selectedHandle != null)
            {
                // In an existing editor, the first selection comes from filling the combo box. It
                // falls to the else branch, which syncs the data without raising dirty and sets
                // initializedStreamVisibility. Later selections, and any selection in a new
                // editor, land here.
                if (initializedStreamVisibility || controller.NewFlag)
                {
                    // if this is a user initiated event, then mark the editor dirty
                    bool raisePageDirtyEvent = false;
                    if (selectedHandle.IsProjectArea)
                    {
                        if (!VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE.Equals(editorData.StreamVisibility))
                        {
                            raisePageDirtyEvent = true;
                            editorData.StreamVisibility = VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE;
                        }
                    }
                    else
                    {
                        if (!VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE.Equals(editorData.StreamVisibility))
                        {
                            raisePageDirtyEvent = true;
                            editorData.StreamVisibility = VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE;
                        }
                    }

                    // Dirty is raised only when the stored visibility actually changed.
                    // Reselecting an entry of the same kind does not dirty the page.
                    if (raisePageDirtyEvent)
                    {
                        controller.RaisePageDirty(sender, e);
                    }
                }
                else
                {
                    // do not fire the event, but set the editor data
                    if (selectedHandle.IsProjectArea)
                    {
                        if (!VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE.Equals(editorData.StreamVisibility))
                        {
                            editorData.StreamVisibility = VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE;
                        }
                    }
                    else
                    {
                        if (!VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE.Equals(editorData.StreamVisibility))
                        {
                            editorData.StreamVisibility = VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE;
                        }
                    }

                    this.initializedStreamVisibility = true;
                }
                editorData.VisibilityChanged = true;
            }
        }

        /// <summary>
        /// Repository changes are recorded only when the selection differs from
        /// editorData.Repository. Even then, the login button and dirty state are updated only for
        /// new editors.
        /// </summary>
        private void _ComboBox_Repository_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_ComboBox_Repository.SelectedItem != null)
            {
                if (initialized || controller.NewFlag)
                {
                    // if this is a user initiated event, then mark the editor dirty
                    ComboBox_RepositorySourceItem selectedItem = _ComboBox_Repository.SelectedItem as ComboBox_RepositorySourceItem;
                    if (selectedItem != null)
                    {
                        if (!EqualityComparer<ITeamRepository>.Default.Equals(editorData.Repository, selectedItem.Handle))
                        {
                            editorData.Repository = selectedItem.Handle;
                            // An owner belongs to one repository, so switching repositories resets
                            // the displayed owner to the "none" text.
                            editorData.Owner = SCMUILibraryResources.OWNER_NONE;

                            // If the new owner is not logged in to the repo, enable the login button
                            if (this.controller.NewFlag)
                            {
                                if (editorData.Repository.State != TeamRepositoryState.STATE_LOGGED_IN)
                                {
                                    _Button_Login.IsEnabled = true;
                                }
                                else
                                {
                                    _Button_Login.IsEnabled = false;
                                }

                                this.controller.RaisePageDirty(sender, e);
                            }
                        }
                    }
                }
            }
        }

        private void ListBox_Components_Loaded(object sender, RoutedEventArgs e)
        {
            // No additional initialization required
        }

        /// <summary>
        /// Enables the component buttons from the selection size. None selected disables all four.
        /// One selected allows remove, and allows rename, show files and change owner only for a
        /// component that already exists in the repository. Several selected allow only remove.
        /// </summary>
        private void OnSelectComponent(object sender, SelectionChangedEventArgs e)
        {
            selectedComponents.Clear();

            for (int curIndex = 0; curIndex < this._ListBox_Components.SelectedItems.Count; curIndex++)
            {
                ListBox_ComponentDetailItem componentDetailItem = this._ListBox_Components.SelectedItems[curIndex] as ListBox_ComponentDetailItem;

                selectedComponents.Add(componentDetailItem);
            }

            if (_ListBox_Components.SelectedItems.Count == 0)
            {
                _Button_RemoveComponent.IsEnabled = false;
                _Button_RenameComponent.IsEnabled = false;
                _Button_ShowFiles.IsEnabled = false;
                _Button_ChangeComponentOwner.IsEnabled = false;
            }
            else if (_ListBox_Components.SelectedItems.Count == 1)
            {
                _Button_RemoveComponent.IsEnabled = true;

                if (_ListBox_Components.SelectedItem is ListBox_ComponentDetailItem)
                {
                    ListBox_ComponentDetailItem theItemSelected = _ListBox_Components.SelectedItem as ListBox_ComponentDetailItem;
                    // Components added in this session are not yet in the repository, so rename,
                    // file browsing and owner changes cannot apply to them.
                    if (editorData.IsExistingComponent(theItemSelected))
                    {
                        _Button_RenameComponent.IsEnabled = true;
                        _Button_ShowFiles.IsEnabled = true;
                        _Button_ChangeComponentOwner.IsEnabled = true;
                    }
                    else
                    {// The selected item is a newly added component and therefore operations applicable only to existing components are not permissible
                       
                        _Button_RenameComponent.IsEnabled = false;
                        _Button_ShowFiles.IsEnabled = false;
                        _Button_ChangeComponentOwner.IsEnabled = false;
                    }
                }
            }
            else
            {
                _Button_RemoveComponent.IsEnabled = true;
                _Button_RenameComponent.IsEnabled = false;
                _Button_ShowFiles.IsEnabled = false;
                _Button_ChangeComponentOwner.IsEnabled = false;
            }
        }

        /// <summary>
        /// The dialog returns null on cancel, which leaves the editor untouched. A returned name is
        /// queued in NewComponents. The list item is built from the tagged display name alone, and
        /// later removal finds it by that name.
        /// </summary>
        private void OnClickNewComponentButton(object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }
            CreateNewComponentDialog newComponentDialog = new CreateNewComponentDialog(this.Parent, true);

            string name = newComponentDialog.CreateNewComponentInEditMode();

            if (name != null)
            {
                // add to create list
                editorData.ComponentChanges.NewComponents.Add(name);
                editorData.ComponentChanges.ComponentChangesPresent = true;
                
                // also add the component to the source
                WorkspaceEditorUtil.InsertComponentByName(editorData.ComponentListSource, new ListBox_ComponentDetailItem(
                    string.Format(SCMUILibraryResources.COMPONENT_TO_ADD_TAG, name)));

                controller.RaisePageDirty(sender, e);
            }
        }

        /// <summary>
        /// The wizard receives the ids already listed, so it can tell which components are already
        /// present. Entries without an id are left out. Chosen components come back later through
        /// the mediator handlers below, matched on eventsKey.
        /// </summary>
        private void OnClickAddComponentButton(object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }
            // First build a list of the existing components in the editor
            List<string> existingComponentIds = new List<string>();
            foreach (ListBox_ComponentDetailItem itm in editorData.ComponentListSource)
            {
                if (itm.ComponentId != null)
                {
                    existingComponentIds.Add(itm.ComponentId);
                }
            }

            AddComponentWizardController addComponentWizardController =
                new AddComponentWizardController(this.Parent, editorData.Repository, editorData.Workspace, existingComponentIds, eventsKey);

            addComponentWizardController.Show();
            // This enables the load check box, which Components_Added reads to decide whether to
            // open the load wizard.
            editorData.LoadCheckBoxEnabled = true;
        }

        /// <summary>
        /// The list box binds directly to ComponentListSource, so inserts and removes made on that
        /// collection appear without further calls.
        /// </summary>
        private void FillInComponentData()
        {
            this._ListBox_Components.ItemsSource = editorData.ComponentListSource;
        }

        /// <summary>
        /// Selects the first combo box entry whose kind matches the stored visibility. Project
        /// scope is handled only for streams, but the team-private branch runs whatever IsStream
        /// is. For example, with entries [project area, team area] and
        /// TEAM_AREA_OWNED_PRIVATE_SCOPE, the index becomes 1. A null visibility changes nothing.
        /// </summary>
        private void FillInStreamVisibilityData()
        {
            if (editorData.IsStream)
            {
                _ComboBox_Stream_Visiblity.ItemsSource = editorData.StreamVisibilityListSource;
                if ((editorData.StreamVisibility != null) && (editorData.StreamVisibility.Equals(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE)))
                {
                    int projectAreaStreamVisibilityTypeSourceIndex = 0;

                    foreach (ComboBox_StreamVisibilitySourceItem itm in editorData.StreamVisibilityListSource)
                    {
                        if (itm.Handle.IsProjectArea)
                        {
                            editorData.SelectedStreamVisibilityIndex = projectAreaStreamVisibilityTypeSourceIndex;
                            break;
                        }
                        projectAreaStreamVisibilityTypeSourceIndex++;
                    }
                }
            }
            if ((editorData.StreamVisibility != null) && (editorData.StreamVisibility.Equals(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE)))
            {
                int teamAreaStreamVisibilityTypeSourceIndex = 0;

                foreach (ComboBox_StreamVisibilitySourceItem itm in editorData.StreamVisibilityListSource)
                {
                    if (!itm.Handle.IsProjectArea)
                    {
                        editorData.SelectedStreamVisibilityIndex = teamAreaStreamVisibilityTypeSourceIndex;
                        break;
                    }
                    teamAreaStreamVisibilityTypeSourceIndex++;
                }
            }
        }

        /// <summary>
        /// Selected entries are split by whether they carry a ComponentId. Entries with an id are
        /// repository components, removed by id and recorded through
        /// RemoveComponentsExistingInRepository. Entries without one were added in this session, so
        /// they are removed by name and dropped from the pending new components.
        /// </summary>
        private void OnClickRemoveComponentButton(object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }
            // Build a list of the selected objects that were not originally in the editor or were selected to be deleted
            // The items at this point are all ItemDetailItem objects
            List<string> selectedComponentIds = new List<string>();
            List<string> newComponentNames = new List<string>();
            for (int curIndex = 0; curIndex < this._ListBox_Components.SelectedItems.Count; curIndex++)
            {
                object itm = this._ListBox_Components.SelectedItems[curIndex];
                if (itm is ListBox_ComponentDetailItem)
                {
                    ListBox_ComponentDetailItem detailItem = itm as ListBox_ComponentDetailItem;
                    editorData.ComponentChanges.ComponentChangesPresent = true;
                    if (detailItem.ComponentId != null)
                    {
                        selectedComponentIds.Add(detailItem.ComponentId);
                    }
                    else
                    {// For new components that are being removed when the Editor is not saved
                       
                        newComponentNames.Add(detailItem.Name);                      
                    }
                }
            }

            // Remove the entries from the Component Listbox
            foreach (string id in selectedComponentIds)
            {
                WorkspaceEditorUtil.RemoveComponentById(editorData.ComponentListSource, id);
            }
            foreach (string id in newComponentNames)
            {
                WorkspaceEditorUtil.RemoveComponentByName(editorData.ComponentListSource, id);
            }

            editorData.RemoveComponentsExistingInRepository(selectedComponentIds);
            editorData.RemoveNewComponents(newComponentNames);

            editorData.ComponentChanges.ComponentChangesPresent = true;
            controller.RaisePageDirty(sender, e);
        }

        /// <summary>
        /// Renames the selected component's working copy and updates its list entry using
        /// LongDisplayName. A cancelled or empty input skips the rename, but the change flag and
        /// dirty state are still set once an item is selected.
        /// </summary>
        private void OnClickRenameComponentButton(object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }
            ListBox_ComponentDetailItem itemToRename = _ListBox_Components.SelectedItem as ListBox_ComponentDetailItem;
            if (itemToRename != null)
            {
                string currentName = itemToRename.Handle.Name;

                string title = SCMUILibraryResources.RENAME_TITLE;
                string description = SCMUILibraryResources.ENTER_COMPONENT_NAME;
                InputDialog inputDialog = new InputDialog(this.Parent, title, description, currentName);
                WPFUtil.ShowModalDialog(inputDialog);
                if (!string.IsNullOrEmpty(inputDialog.Result))
                {
                    itemToRename.Handle.SetName(inputDialog.Result);
                    WorkspaceEditorUtil.RenameComponent(editorData.ComponentListSource, itemToRename.ComponentId, itemToRename.Handle.LongDisplayName);
                    editorData.AddToRenamedList(editorData.ComponentChanges.RenamedComponents, itemToRename.Handle);
                }
                editorData.ComponentChanges.ComponentChangesPresent = true;
                controller.RaisePageDirty(sender, e);
            }
        }

        /// <summary>
        /// Finds the repository file browser tool window through the global service provider and
        /// loads the selected component into it. The login check runs only after the window and its
        /// view have been found, so nothing is shown when the service is absent.
        /// </summary>
        private void OnClickShowRepositoryFilesButton(object sender, RoutedEventArgs e)
        { // get the Repository File Browser Tool Window, and have it show the list of files
            // for the selected component


            IRepositoryFileBrowserToolWindowProvider toolWindowProvider = Package.GetGlobalService(
                typeof(SRepositoryFileBrowserToolWindowProvider)) as IRepositoryFileBrowserToolWindowProvider;
            if (toolWindowProvider != null)
            {
                RepositoryFileBrowserToolWindow toolWindow = toolWindowProvider.GetToolWindow_FileBrowser();
                if (toolWindow != null)
                {
                    RepositoryBrowserView repoBrowserView = toolWindow.GetFileBrowserView();
                    if (repoBrowserView != null)
                    {
                        if (DisplayMessageIfNotLoggedIn())
                        {
                            return;
                        }
                        ListBox_ComponentDetailItem theItemSelected = _ListBox_Components.SelectedItem as ListBox_ComponentDetailItem;
                        if (theItemSelected != null)
                        {
                            ComponentWorkingCopy selectedComponent = theItemSelected.Handle;
                            // build a workspacewrapper from the parameters that we have in the Editor
                            WorkspaceWrapper workspaceWrapper = new WorkspaceWrapper(editorData.Repository.ConnectionInfo.RepositoryURI,
                                editorData.Workspace.ItemId, editorData.Workspace.Name, editorData.Workspace, null, editorData.IsStream);
                            if (selectedComponent != null)
                            {
                                ComponentWrapper componentWrapper = new ComponentWrapper(
                                    workspaceWrapper,
                                    selectedComponent.ItemId, selectedComponent.Name, null);
                                // build the ParmsRepositoryFileBrowser based off of this datacontext
                                ParmsRepositoryFileBrowser parmObject = HandlerUtil.ShowFileInputFromComponent(componentWrapper);

                                //set the label information
                                repoBrowserView.LabelContent = componentWrapper.ComponentName;

                                // use Parms to populate the dialog view
                                repoBrowserView.LoadContents(parmObject);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the selected component's owner from ExistingComponents, asks for confirmation,
        /// then lets the user pick a contributor, a team area or a project area as the new owner.
        /// Each choice also sets a matching visibility on the component. The change is recorded
        /// with the old owner id for saving.
        /// </summary>
        private void OnClickChangeComponentOwnerButton(object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }
            ListBox_ComponentDetailItem theItemSelected = _ListBox_Components.SelectedItem as ListBox_ComponentDetailItem;
            if (theItemSelected != null)
            {
                // make sure selected component has the most up to date information
                foreach (ComponentWorkingCopy cwc in editorData.ExistingComponents)
                {
                    if (cwc.ItemId.Equals(theItemSelected.Handle.ItemId))
                    {
                        theItemSelected.Handle.Owner = cwc.Owner;
                    }
                }

                ComponentWorkingCopy component = theItemSelected.Handle;

                // inform user that changing component owners can lead to invalid flows,
                // and that these need to be manually fixed
                string title = SCMUILibraryResources.CHANGE_COMPONENT_OWNERSHIP_TITLE;
                string message = SCMUILibraryResources.CONFIRM_CHANGE_COMPONENT_OWNER_MESSAGE;
                MessageBoxResult result = MessageDialog.OkCancel(this, title, message, MessageBoxResult.OK);
                if (result == MessageBoxResult.OK)
                {
                    ComponentOwnerPickerDialog ownerDialog = new ComponentOwnerPickerDialog(this, editorData.Repository);

                    if (WPFUtil.ShowModalDialog(ownerDialog) == true)
                    {
                        ComponentOwnerWorkingCopy newOwner = null;
                        string oldOwnerId = component.OwnerId;

                        ComponentOwnerChange ownerChange = new ComponentOwnerChange();
                        ownerChange.Component = component;
                        ownerChange.OldOwnerId = oldOwnerId;
                        string itemId = null;
                        string name = null;

                        if (ownerDialog.SelectedContributor != null)
                        {// new owner is a user
                            ownerChange.OwningContributor = ownerDialog.SelectedContributor;

                            itemId = ownerChange.OwningContributor.ItemId;
                            name = ownerChange.OwningContributor.Name;

                            newOwner = new ComponentOwnerWorkingCopy(itemId, name);
                            component.SetVisibility(new SourceArtifactVisibility(VisibilityData.PRIVATE_SCOPE));
                        }
                        else if (ownerDialog.SelectedTeamArea != null)
                        {// new owner is a team area

                            ownerChange.OwningTeamArea = ownerDialog.SelectedTeamArea;

                            itemId = ownerChange.OwningTeamArea.ItemId;
                            name = ownerChange.OwningTeamArea.Name;

                            newOwner = new ComponentOwnerWorkingCopy(itemId, name, FilesystemClient.TEAM_AREA);

                            // A restricted team-area owner makes the component private to that
                            // team. Otherwise the component is project-scoped to the team area's
                            // parent project area, and that project area's name is kept for
                            // display.
                            if (ownerDialog.RestrictedToTeamArea)
                            {// team area and restricted private on component
                                component.SetVisibility(new SourceArtifactVisibility(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE));
                            }
                            else
                            {// Process area and project scoped on component
                                component.SetVisibility(new SourceArtifactVisibility(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE, ownerDialog.SelectedTeamArea.Parent.DTO.ItemId));
                                newOwner.OptionalProjectAreaName = ownerDialog.SelectedTeamArea.Parent.DTO.Name;
                            }
                        }
                        else
                        {// new owner is a project area

                            ownerChange.OwningProjectArea = ownerDialog.SelectedProjectArea;

                            itemId = ownerChange.OwningProjectArea.DTO.ItemId;
                            name = ownerChange.OwningProjectArea.DTO.Name;

                            newOwner = new ComponentOwnerWorkingCopy(itemId, name, FilesystemClient.PROJECT_AREA);

                            newOwner.OptionalProjectAreaName = ownerDialog.SelectedProjectArea.DTO.Name;
                            component.SetVisibility(new SourceArtifactVisibility(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE,ownerDialog.SelectedProjectArea.DTO.ItemId));
                        }
                    
                        // update the component so the listbox will have the correct information to use
                        component.Owner = newOwner;
                      
                        // update the item displayed in the listbox
                        WorkspaceEditorUtil.RenameComponent(editorData.ComponentListSource,
                            component.ItemId, component.LongDisplayName);

                        // add this change to the ownership map
                        editorData.AddToChangeOwnerList(editorData.ComponentChanges.ComponentsThatChangedOwner, ownerChange);

                        editorData.ComponentChanges.ComponentChangesPresent = true;
                        controller.RaisePageDirty(sender, e);
                    }
                }
            }
        }

        private void OnClickReplaceComponentButton(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Handles components the wizard copied from another workspace. They are recorded in the
        /// data model, then each one replaces any entry with the same id in the list. Its label is
        /// built from the component name and the seed workspace name.
        /// </summary>
        private void WorkspaceComponentsAddedInEditor(object sender, AddWorkspaceComponentsInEditorEventArgs e)
        {
            if (!eventsKey.Equals(e.eventsKey))
            {
                return;
            }

            // update the data context to account for the new components
            editorData.AddWorkspaceComponents(e.selectedComponents);
            editorData.ComponentChanges.ComponentChangesPresent = true;

            // update the UI
            foreach (ComponentWorkingCopy component in e.selectedComponents)
            {
                string componentNameToDisplay =
                    string.Format(SCMUILibraryResources.COMPONENT_TO_ADD_FROM_TAG, component.Name, e.seedWorkspace.Name); // both the component name and workspace names
                // Removing by id before inserting keeps one entry per component. For example,
                // re-adding a component that is already listed swaps its label instead of listing
                // it twice.
                WorkspaceEditorUtil.RemoveComponentById(editorData.ComponentListSource, component.ItemId); // remove if already in use
                WorkspaceEditorUtil.InsertComponentByName( // insert in alphabetical order
                    editorData.ComponentListSource, new ListBox_ComponentDetailItem(componentNameToDisplay, component.ItemId));
            }

            controller.RaisePageDirty(sender, e);
        }

        /// <summary>
        /// Handles a snapshot added through the wizard. Every baselined component in it is
        /// recorded, then relabelled in the list using both the baseline id and its name.
        /// </summary>
        private void SnapshotAddedInEditor(object sender, AddSnapshotInEditorEventArgs e)
        {
            if (!eventsKey.Equals(e.eventsKey))
            {
                return;
            }

            // update the data context to account for the new components
            editorData.AddBaselinedComponents(e.baselinedComponents);
            editorData.ComponentChanges.ComponentChangesPresent = true;

            // update the UI
            foreach (BaselinedComponent baselinedComponent in e.baselinedComponents)
            {
                string baselineDisplayName = string.Format(SCMUILibraryResources.BASELINE_DISPLAY, baselinedComponent.Baseline.Id, baselinedComponent.Baseline.Name);
                string componentNameToDisplay = string.Format(SCMUILibraryResources.COMPONENT_TO_ADD_FROM_BASELINE_TAG, baselinedComponent.ComponentName, baselineDisplayName); // both the component name and baseline names
                WorkspaceEditorUtil.RemoveComponentById(editorData.ComponentListSource, baselinedComponent.ComponentId); // remove if already in use
                WorkspaceEditorUtil.InsertComponentByName( // insert in alphabetical order
                    editorData.ComponentListSource, new ListBox_ComponentDetailItem(componentNameToDisplay, baselinedComponent.ComponentId));
            }

            controller.RaisePageDirty(sender, e);
        }

        /// <summary>
        /// A single baselined component follows the same path as a snapshot: it is wrapped in a
        /// one-element list for AddBaselinedComponents and relabelled by component id.
        /// </summary>
        private void BaselinedComponentAddedInEditor(object sender, AddBaselinedComponentInEditorEventArgs e)
        {
            if (!eventsKey.Equals(e.eventsKey))
            {
                return;
            }

            editorData.ComponentChanges.ComponentChangesPresent = true;

            // update the data context to account for the new components
            List<BaselinedComponent> baselinedComponentToUpdateList = new List<BaselinedComponent>();
            baselinedComponentToUpdateList.Add(e.baselinedComponent);
            editorData.AddBaselinedComponents(baselinedComponentToUpdateList);

            // update the UI
            string baselineDisplayName = string.Format(SCMUILibraryResources.BASELINE_DISPLAY, e.baselinedComponent.Baseline.Id, e.baselinedComponent.Baseline.Name);
            string componentNameToDisplay = string.Format(SCMUILibraryResources.COMPONENT_TO_ADD_FROM_BASELINE_TAG, e.baselinedComponent.ComponentName, baselineDisplayName); // both the component name and baseline names
            WorkspaceEditorUtil.RemoveComponentById(editorData.ComponentListSource, e.baselinedComponent.ComponentId); // remove if already in use
            WorkspaceEditorUtil.InsertComponentByName( // insert in alphabetical order
                editorData.ComponentListSource, new ListBox_ComponentDetailItem(componentNameToDisplay, e.baselinedComponent.ComponentId));

            controller.RaisePageDirty(sender, e);
        }

        /// <summary>
        /// Raised by the controller after components are added. It matches on the workspace item id
        /// and, when the load check box is ticked, opens the load wizard for exactly those
        /// component ids. New editors with a null Workspace are skipped.
        /// </summary>
        private void Components_Added(object sender, ComponentOperationEventArgs e)
        {
            // see if this event is for this editor
            if (editorData.Workspace != null && e.workspace.ItemId.Equals(editorData.Workspace.ItemId))
            {
                // see if the checkbox to load this workspace was checked
                if (this._CheckBox_Load.IsChecked == true)
                {
                    // kick off the load wizard
                    LoadWizardData ld = new LoadWizardData(this.Parent,
                        editorData.Repository, editorData.Workspace.ItemId, e.componentIds.ToArray(), LoadWizardData.LoadRepoOption.BROWSE_LOAD);

                    ld.Show();
                }
            }
        }

        private void ListBox_Flow_Targets_Loaded(object sender, RoutedEventArgs e)
        {
            // No additional initialization required
        }

        /// <summary>
        /// One selected flow target enables remove, set current and set default, and enables edit
        /// only for a target that already exists. Several selected enable remove. None selected
        /// disables all four buttons.
        /// </summary>
        private void OnSelectFlowTarget(object sender, SelectionChangedEventArgs e)
        {
            selectedFlowTargets.Clear();

            for (int curIndex = 0; curIndex < this._ListBox_FlowTargets.SelectedItems.Count; curIndex++)
            {
                ListBox_FlowTargetDetailItem flowTargetDetailItem = this._ListBox_FlowTargets.SelectedItems[curIndex] as ListBox_FlowTargetDetailItem;

                selectedFlowTargets.Add(flowTargetDetailItem);
            }

            if (_ListBox_FlowTargets.SelectedItems.Count == 0)
            {
                this._Button_RemoveFlowTarget.IsEnabled = false;
                this._Button_SetCurrentFlowTarget.IsEnabled = false;
                this._Button_SetDefaultFlowTarget.IsEnabled = false;
                this._Button_EditFlowTarget.IsEnabled = false;
            }
            else if (_ListBox_FlowTargets.SelectedItems.Count == 1)
            {// can remove, set current and set default for a single target

                this._Button_RemoveFlowTarget.IsEnabled = true;
                this._Button_SetCurrentFlowTarget.IsEnabled = true;
                this._Button_SetDefaultFlowTarget.IsEnabled = true;

                if (editorData.IsExistingFlowTarget(selectedFlowTargets[0]))
                {// Can edit the flow target only if an existing flow target is selected

                    this._Button_EditFlowTarget.IsEnabled = true;
                }
                else
                {// Cannot edit if a new flow target is being added - because the scope can only be got from the repo

                    this._Button_EditFlowTarget.IsEnabled = false;
                }
            }
            else
            {// multiple flow targets are selected, can only remove items
                this._Button_RemoveFlowTarget.IsEnabled = true;
               
            }
        }

        /// <summary>
        /// The repository is looked up again by URI for the picker. The chosen workspace or stream
        /// becomes a FlowTargetWorkingCopy built from the picker's repository URI and item id.
        /// </summary>
        private void OnClickAddFlowTargetButton(object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }
            ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(editorData.Repository.ConnectionInfo.RepositoryURI);
            WorkspaceStreamPickerDataContext wspdc = new WorkspaceStreamPickerDataContext(repo, true);
            WorkspaceStreamPickerDialog dlg = new WorkspaceStreamPickerDialog(this.Parent, wspdc);
            WPFUtil.ShowModalDialog(dlg);
            if (dlg.DialogResult == true)
            {
                BasicWorkspaceDetails selectedItem = dlg.SelectedWorkspace;
                if (selectedItem != null)
                {
                    FlowTargetWorkingCopy newTarget = new FlowTargetWorkingCopy(
                        wspdc.SearchCriteria.Repository.ConnectionInfo.RepositoryURI, selectedItem.ItemId);
                    newTarget.Name = selectedItem.Name;
                    newTarget.IsStream = selectedItem.Stream;

                    // because this might be an existing flow target, we have to remove it and re-add it
                    WorkspaceEditorUtil.RemoveFlowTargetById(editorData.FlowTargetListSource, newTarget.ItemId);

                    // have to use display name everywhere here so that sort displays properly
                    ListBox_FlowTargetDetailItem displayItem = new ListBox_FlowTargetDetailItem(newTarget);
                    WorkspaceEditorUtil.InsertFlowTargetByName(editorData.FlowTargetListSource, displayItem);

                    // add the flow target to the editor data context
                    editorData.AddFlowTarget(newTarget);

                    // The count is taken after the insert, so a value of 1 means this is the only
                    // target. It then becomes both current and default. For example, adding to an
                    // empty list sets both, while adding a second target sets neither.
                    if (editorData.FlowTargetListSource.Count == 1)
                    {// add default and current
                        newTarget.CurrentFlow = true;
                        newTarget.DefaultFlow = true;

                        editorData.FlowTargetChanges.NewCurrentFlowTarget = newTarget;
                        editorData.FlowTargetChanges.NewDefaultFlowTarget = newTarget;
                    }

                    editorData.FlowTargetChanges.FlowTargetChangesPresent = true;
                    controller.RaisePageDirty(sender, e);
                }
            }
        }

        /// <summary>
        /// The local list shadows the field of the same name and collects working copies, not list
        /// items. Every selected target is removed from the list by id and then from the data model
        /// in one call.
        /// </summary>
        private void OnClickRemoveFlowTargetButton(object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }
            List<FlowTargetWorkingCopy> selectedFlowTargets = new List<FlowTargetWorkingCopy>();
            for (int curIndex = 0; curIndex < this._ListBox_FlowTargets.SelectedItems.Count; curIndex++)
            {
                object ftd = this._ListBox_FlowTargets.SelectedItems[curIndex];
                if (ftd is ListBox_FlowTargetDetailItem)
                {
                    ListBox_FlowTargetDetailItem myItem = ftd as ListBox_FlowTargetDetailItem;
                    selectedFlowTargets.Add(myItem.Handle);
                }
            }
            foreach (FlowTargetWorkingCopy ftwc in selectedFlowTargets)
            {
                WorkspaceEditorUtil.RemoveFlowTargetById(editorData.FlowTargetListSource, ftwc.ItemId);
            }

            editorData.RemoveFlowTargetsFromEditorDataContext(selectedFlowTargets);

            editorData.FlowTargetChanges.FlowTargetChangesPresent = true;
            controller.RaisePageDirty(sender, e);
        }

        /// <summary>
        /// wcEdit and wcOrignal refer to the same Handle object. The dialog's selected component
        /// ids replace the scope in place, and that object is queued in FlowTargetScopeChanges.
        /// </summary>
        private void OnClickEditFlowTargetButton(object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }
            ListBox_FlowTargetDetailItem selectedItem = _ListBox_FlowTargets.SelectedItem as ListBox_FlowTargetDetailItem;
            if (selectedItem != null)
            {
                FlowTargetWorkingCopy wcEdit = selectedItem.Handle;

                ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(wcEdit.RepositoryUri);
                EditFlowTargetDialog dlg = new EditFlowTargetDialog(this.Parent, repo, wcEdit);
                if (WPFUtil.ShowModalDialog(dlg) == true)
                { // the edits were made
                    FlowTargetWorkingCopy wcOrignal = selectedItem.Handle;

                    wcEdit.ScopedComponentItemIds.Clear();
                    wcEdit.ScopedComponentItemIds.AddRange(dlg.SelectedComponents);

                    editorData.FlowTargetChanges.FlowTargetScopeChanges.Add(wcOrignal);
                    editorData.FlowTargetChanges.FlowTargetChangesPresent = true;
                    this.controller.RaisePageDirty(sender, e);
                }
            }
        }

        /// <summary>
        /// Only one flow target can be the default. Every flagged entry is cleared and relabelled
        /// from DisplayName before the selection is flagged. The button is enabled only for a
        /// single selection, so selectedItem is set when this runs.
        /// </summary>
        private void OnClickSetDefaultFlowTargetButton(object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }
            ListBox_FlowTargetDetailItem selectedItem = _ListBox_FlowTargets.SelectedItem as ListBox_FlowTargetDetailItem;

            // might have to clear the original default flow in the list, there can be only one
            foreach (ListBox_FlowTargetDetailItem itm in editorData.FlowTargetListSource)
            {
                if (itm.Handle.DefaultFlow)
                {
                    // reset the in-memory model
                    itm.Handle.DefaultFlow = false;

                    // update the visual control
                    itm.Name = itm.Handle.DisplayName;
                }
            }

            // set the new default flow item in memory
            selectedItem.Handle.DefaultFlow = true;

            // set the visual control
            selectedItem.Name = selectedItem.Handle.DisplayName;

            // add it to the editor data context
            editorData.FlowTargetChanges.NewDefaultFlowTarget = selectedItem.Handle;

            // mark file as dirty
            editorData.FlowTargetChanges.FlowTargetChangesPresent = true;
            controller.RaisePageDirty(sender, e);
        }

        /// <summary>
        /// Same procedure as set default, applied to CurrentFlow: every current marker is cleared
        /// and relabelled, then the selected target is flagged and recorded as
        /// NewCurrentFlowTarget.
        /// </summary>
        private void OnClickSetCurrentFlowTargetButton(object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }
            ListBox_FlowTargetDetailItem selectedItem = _ListBox_FlowTargets.SelectedItem as ListBox_FlowTargetDetailItem;

            // might have to clear the original current flow in the list, there can be only one
            foreach (ListBox_FlowTargetDetailItem itm in editorData.FlowTargetListSource)
            {
                if (itm.Handle.CurrentFlow)
                {
                    // reset the in-memory model
                    itm.Handle.CurrentFlow = false;

                    // update the visual control
                    itm.Name = itm.Handle.DisplayName;
                }
            }

            // set the new current flow item in memory
            selectedItem.Handle.CurrentFlow = true;

            // set the visual control
            selectedItem.Name = selectedItem.Handle.DisplayName;

            // add it to the editor data context
            editorData.FlowTargetChanges.NewCurrentFlowTarget = selectedItem.Handle;

            // mark file as dirty
            editorData.FlowTargetChanges.FlowTargetChangesPresent = true;
            controller.RaisePageDirty(sender, e);
        }

        /// <summary>
        /// Like the component list, the flow-target list box binds directly to its source, so
        /// changes made through WorkspaceEditorUtil show up in it directly.
        /// </summary>
        private void FillInFlowTargetData()
        {
            this._ListBox_FlowTargets.ItemsSource = editorData.FlowTargetListSource;
        }
    }
}
