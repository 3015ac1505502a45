/*
 * Drives the overview tab of an editor for a repository workspace or stream. It edits a shared
 * WorkspaceEditorData object that also serves as the XAML DataContext. The controller-taking
 * constructor must run first, then InitializeData, which binds the repository, visibility,
 * component and flow-target controls and then subscribes to list changes, a controller event and
 * ScmEventMediator events. Button handlers usually check the login state, open a dialog or wizard,
 * and record pending edits in editorData.ComponentChanges or FlowTargetChanges before calling
 * controller.RaisePageDirty. Mediator events are matched by repository and item id, or by this
 * tab's eventsKey, and Cleanup must be called to drop the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.Specialized;
using System.ComponentModel;
using com.ibm.team.scm.common;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.filebrowser;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.scm.ui.itemssources.filebrowser;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
using com.ibm.team.scm.ui.wizards.addcomponent;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.process.ui.dialogs;
using com.ibm.team.process.ui.dialogs.processareapicker;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.ui.wizards.loadrepositoryworkspace;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.common.preferences;
using com.ibm.team.scm.common.editors;
using com.ibm.team.scm.client;
using com.ibm.team.filesystem.client;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.scm.ui.editors.component;
using com.ibm.team.process.client;
using com.ibm.team.process.client.internalimpl;
using ListBox_ComponentDetailItem = com.ibm.team.scm.ui.itemssources.ListBox_ComponentDetailItem;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.editors.workspace
{
    public partial class WorkspaceEditOverviewTab : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Working model for the tab. It stays null until InitializeData assigns it, and every
        /// handler below reads it. Subscriptions are added only after it is set, so mediator events
        /// never reach the tab before it exists.
        /// </summary>
        private WorkspaceEditorData editorData;
		 
		/// <summary>
		/// Set only by the constructor that takes a controller. It supplies NewFlag, Loaded and
		/// IsEditorDirty, and it provides RaisePageDirty, SyncCaptionName and the component refresh
		/// used by this tab.
		/// </summary>
		private WorkspaceEditViewController controller;
		
		private String eventsKey;
		/// <summary>
		/// Becomes true at the end of InitializeData. Until then, repository combo selections are
		/// applied only when creating a new item.
		/// </summary>
		private bool initialized ;
		/// <summary>
		/// For an existing stream, the first visibility combo selection is treated as setup. It
		/// records the visibility without raising dirty and sets this flag, so later selections
		/// raise dirty when they change the value.
		/// </summary>
		private bool initializedStreamVisibility;

        /// <summary>
        /// Rebuilt on each flow-target selection change. The as cast stores null for any selected
        /// entry that is not a ListBox_FlowTargetDetailItem.
        /// </summary>
        private List<ListBox_FlowTargetDetailItem> selectedFlowTargets = new List<ListBox_FlowTargetDetailItem>();
        /// <summary>
        /// Rebuilt on each component selection change in the same way as selectedFlowTargets.
        /// </summary>
        private List<ListBox_ComponentDetailItem> selectedComponents = new List<ListBox_ComponentDetailItem>();

        /// <summary>
        /// Used only through chaining from the controller constructor. On its own it sets neither
        /// controller nor the XAML content, and InitializeData needs both.
        /// </summary>
        public WorkspaceEditOverviewTab()
        {
            // The events key is unique per tab; mediator events carrying a different key came
            // from another editor and are ignored.
            this.eventsKey = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Order matters here. DataContext and the list sources are bound before sorting, and
        /// initialized is set after the fill steps. Subscriptions are added last, so handlers never
        /// run against a half-filled tab. The login button appears only for new items.
        /// </summary>
        internal void InitializeData(WorkspaceEditorData data)
        {
            // XAML bindings read their values from this DataContext.
            this.DataContext = data;
            editorData = data;
            // Enables only the buttons that need no selection. The selection-dependent ones wait
            // for OnSelectComponent or OnSelectFlowTarget.
            DataLoadedEnableControls();

			FillInRepositoryData();
            FillInStreamVisibilityData();
			
			FillInComponentData();
			// Sort descriptions act on the view of the bound ItemsSource, so the list must be
			// bound before they are applied.
			Sort(_ListBox_Components);
			
			FillInFlowTargetData();
			Sort(_ListBox_FlowTargets);
			
            if (controller.NewFlag)
            {
                // May trigger _ComboBox_Repository_SelectionChanged. Because NewFlag is true, that
                // handler applies the repository when it differs from editorData.Repository.
                SetInitialRepositoryForNewStream(editorData.InitialRepositoryForNewStream);
            }
			
			initialized = true;
			
			// Subscribing after the data is bound lets every handler assume editorData and its
			// list sources are set.
			SetupSubscriptions();
			
            if (controller.NewFlag)
            {
                _Button_Login.Visibility = Visibility.Visible;
                CheckForLogin();
            }

            // Stays false until the add-component or replace-component wizard is shown.
            editorData.LoadCheckBoxEnabled = false;
        }

        /// <summary>
        /// Dispatcher.Invoke runs synchronously on the UI thread, so other threads can call this
        /// and return only after the panel is disabled. Disabling the dock panel disables every
        /// control inside it.
        /// </summary>
        internal void DisableEditorTab()
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new ThreadStart(() =>
                    {
                        _Overview_DockPanel.IsEnabled = false;                    
                    }));
            }
        }

        /// <summary>
        /// Mirror of DisableEditorTab. It re-enables the dock panel synchronously on the UI thread.
        /// </summary>
        internal void EnableEditorTab()
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new ThreadStart(() =>
                    {
                        _Overview_DockPanel.IsEnabled = true;
                    }));
            }
        }

        /// <summary>
        /// Items.Refresh rebuilds the view, including its sort descriptions, after the flow-target
        /// source changes.
        /// </summary>
        private void FlowTargetListSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this._ListBox_FlowTargets.Items.Refresh();
        }

        /// <summary>
        /// Rebuilds the component list view, including its Name sort, whenever ComponentListSource
        /// changes.
        /// </summary>
        private void ComponentListSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this._ListBox_Components.Items.Refresh();
        }

        /// <summary>
        /// Chaining to this() creates the events key before InitializeComponent loads the XAML. The
        /// controller is stored before any XAML event handler can run.
        /// </summary>
        public WorkspaceEditOverviewTab(WorkspaceEditViewController controller)
            : this()
        {
            this.controller = controller;

            InitializeComponent();
        }
		
		/// <summary>
		/// Reacts only when the refreshed stream is the one being edited: same repository by
		/// RepositoryComparer and same item id. An unsaved new item has a null Workspace and
		/// ignores all such events.
		/// </summary>
		private void StreamRefreshed(object sender, StreamOperationEventArgs e)
		{	
			if (editorData.Workspace != null &&
				new RepositoryComparer().Equals(e.repository, editorData.Repository) &&
				editorData.Workspace.ItemId.Equals(e.streamId))
			{
                RefreshComponents();
			}
		}
		
		/// <summary>
		/// Copies the new name into the edited stream and has the controller update the editor
		/// caption to match.
		/// </summary>
		private void StreamRenamed(object sender, StreamOperationEventArgs e)
		{
			if (editorData.Workspace != null &&
				new RepositoryComparer().Equals(e.stream.Repository, editorData.Repository) &&
				editorData.Workspace.ItemId.Equals(e.stream.DTO.ItemId))
			{
                // This is the stream currently being edited, change the name text box
                // to the new name of the stream.
				editorData.Workspace.Name = e.stream.DTO.Name;
                controller.SyncCaptionName();
			}
		}
		
		/// <summary>
		/// Same filter as StreamRefreshed, but the repository comes from the workspace's Parent and
		/// the id from its DTO.
		/// </summary>
		private void WorkspaceRefreshed(object sender, WorkspaceOperationEventArgs e)
		{			
			if (editorData.Workspace != null &&
				new RepositoryComparer().Equals(e.workspace.Parent, editorData.Repository) &&
				editorData.Workspace.ItemId.Equals(e.workspace.DTO.ItemId))
			{				
                RefreshComponents();
			}
		}

		/// <summary>
		/// Keeps the edited workspace's name and the editor caption in step with a rename made
		/// elsewhere.
		/// </summary>
		private void WorkspaceRenamed(object sender, WorkspaceOperationEventArgs e)
		{			
			if (editorData.Workspace != null &&
				new RepositoryComparer().Equals(e.workspace.Parent, editorData.Repository) &&
				editorData.Workspace.ItemId.Equals(e.workspace.DTO.ItemId))
			{				
                // This is the workspace currently being edited, change the name text box
                // to the new name of the workspace.
                editorData.Workspace.Name = e.workspace.DTO.Name;
                controller.SyncCaptionName();
			}
		}

        /// <summary>
        /// Owner changes trigger a refresh only for components already in this workspace in the
        /// same repository.
        /// </summary>
        private void RefreshComponents(object sender, ChangeComponentOwnerOperationEventArgs e)
        {
            if (NeedToRefreshComponents(e.repository, e.component))
            {
                RefreshComponents();
            }
        }

        /// <summary>
        /// Access changes use the same test as owner changes.
        /// </summary>
        private void RefreshComponents(object sender, ChangeComponentAccessOperationEventArgs e)
        {
            if (NeedToRefreshComponents(e.repository, e.component))
            {
                RefreshComponents();
            }
        }

        /// <summary>
        /// Linear scan of ExistingComponents by item id. It returns false when the repository
        /// differs or when the list is empty or has no match.
        /// </summary>
        private bool NeedToRefreshComponents(ITeamRepository repository, ComponentWorkingCopy component)
        {
            bool found = false;
            if (new RepositoryComparer().Equals(repository, editorData.Repository))
            {
                foreach (ComponentWorkingCopy wc in editorData.ExistingComponents)
                {
                    if (wc.ItemId.Equals(component.ItemId))
                    {
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }
		
		/// <summary>
		/// Handles component deleted, created and renamed events. It refreshes only when a
		/// component named by the event is in ExistingComponents of the same repository. For
		/// example, with ExistingComponents {A, B}, an empty e.components list and e.componentIds
		/// {B}, A finds no match, B does, and a refresh runs. If both event lists are empty, found
		/// stays false and nothing happens.
		/// </summary>
		private void RefreshComponents(object sender, ComponentOperationEventArgs e)
		{
		    if (e.optionalEditorContext)         // fired from this component editor in Add Component, ignore
            {
                // With editor context set, the event is dropped when it targets this same
                // workspace or when the editor has unsaved changes. Otherwise it falls through to
                // the normal membership check.
                if (editorData.Workspace != null && e.workspace != null && editorData.Workspace.ItemId.Equals(e.workspace.ItemId))
                {
                    return;
                }
                if (controller.IsEditorDirty)
                {
                    return;
                }
             }   
            // need to refresh if the ComponentDeleted event refers to a component which is affected by the edited workspace
            bool found = false;
            if (new RepositoryComparer().Equals(e.repository, editorData.Repository))
            {
                foreach (ComponentWorkingCopy wc in editorData.ExistingComponents)
                {
                    // A non-empty e.components list takes precedence. e.componentIds is consulted
                    // only when e.components is empty.
                    if (e.components.Count > 0)
                    {
                        foreach (ComponentWorkingCopy deletedComponent in e.components)
                        {
                            if (wc.ItemId.Equals(deletedComponent.ItemId))
                            {
                                found = true;
                                break;
                            }
                        }
                        // No match for this existing component, so the loop moves on to the next
                        // one. A match stops the outer loop.
                        if (!found)
                        {
                            continue;
                        }
                        else
                        {
                            // at least one of the deleted components is in the repository list, refresh
                            break;
                        }
                    }
                    else if (e.componentIds.Count > 0)
                    {
                        foreach (string deletedComponentId in e.componentIds)
                        {
                            if (wc.ItemId.Equals(deletedComponentId))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            // at least one of the deleted components is in the repository list, refresh
                            break;
                        }
                   }
                }
                if (found )
                {   // at least one of the deleted components is in the repository list, refresh
                    RefreshComponents();
                }
            }
		}

        /// <summary>
        /// Runs the controller's workspace component refresh through an OperationRunner that shows
        /// no progress UI. Of 100 work units, 10 are reported up front and 80 go to the refresh
        /// through a SubProgressMonitor. The finally block marks the monitor done even if the
        /// refresh throws. The input object is not used.
        /// </summary>
        private void RefreshComponents()
        {
            OperationRunner<object, object> runner = new OperationRunner<object, object>(new HiddenProgressViewer());
            runner.Run(delegate(object input, IProgressMonitor monitor)
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUILibrary_VSResources.FETCHING_COMPONENTS_MESSAGE, 100);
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
		/// Applies only to new items. Login is offered when a repository is chosen but not logged
		/// in; a null repository leaves the button disabled.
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
        /// Returns true, after showing an error dialog, when no repository is set or it is not
        /// logged in. With no repository the name in the message is empty. Most action handlers
        /// call this first and stop when it returns true.
        /// </summary>
        private bool DisplayMessageIfNotLoggedIn()
        {
            // if not logged in, display a message and return true
            if ((editorData.Repository != null && 
                editorData.Repository.State != TeamRepositoryState.STATE_LOGGED_IN) || editorData.Repository == null)
            {   
                string repoName = string.Empty;
                if (editorData.Repository != null)
                {
                    repoName = editorData.Repository.ConnectionInfo.Name;
                }

                MessageDetails details = new MessageDetails(string.Format(ScmUILibrary_VSResources.REPOSITORY_NOT_LOGGED_IN_ERROR, repoName),
                    ScmUILibrary_VSResources.REPOSITORY_NOT_LOGGED_IN_ERROR_MessageId, ScmUILibrary_VSResources.REPOSITORY_NOT_LOGGED_IN_ERROR_UserAction,
                    ScmUILibrary_VSResources.REPOSITORY_NOT_LOGGED_IN_ERROR_UserExplanation, com.ibm.team.foundation.ui.util.ProductHelpUtil.HelpPage.CHANGE_SETS);
                MessageDialog.Error(this, foundation.ui.util.CommonMessages.ERROR_TITLE, details);
                return true;
            }
            return false;
        }

		/// <summary>
		/// Checks the repository state right after Login returns and disables the button only if
		/// the state is now logged in.
		/// </summary>
		private void OnClickLogin(Object sender, RoutedEventArgs e)
		{
			if( editorData != null )
			{
				RepositoryConnectionUtils.Login(this, editorData.Repository);

				if (editorData.Repository.State == TeamRepositoryState.STATE_LOGGED_IN)
				{
					_Button_Login.IsEnabled = false;
				}
			}
		}
		
		/// <summary>
		/// Edits made before the controller reports Loaded are neither copied to editorData nor
		/// flagged dirty. Null text is stored as an empty string.
		/// </summary>
		private void WorkspaceDescriptionChanged(object sender, TextChangedEventArgs e)
		{
			if( controller.Loaded )
			{
				String s = _TextBox_RepositoryWorkspaceDescription.Text;
				if (s == null)
				{
					s = String.Empty;
				}
				editorData.Description = s;
				controller.RaisePageDirty(sender,e);
			}
        }

        /// <summary>
        /// Ignores a null repository. It rebinds the combo and selects every matching entry in
        /// turn, so if several match, the last one stays selected.
        /// </summary>
        internal void SetInitialRepositoryForNewStream(ITeamRepository teamRepository)
        {
            if (teamRepository == null)
            {
                return;
            }
                        
            _ComboBox_Repository.ItemsSource = editorData.RepositoryListSource;
            
            foreach (ComboBox_RepositorySourceItem repoSourceItem in editorData.RepositoryListSource)
            {
                if (new RepositoryComparer().Equals(repoSourceItem.Handle, teamRepository))
                {
                    _ComboBox_Repository.SelectedItem = repoSourceItem;
                }
            }
        }

        /// <summary>
        /// Selects the entry that matches the edited repository, if any. It then makes the combo
        /// non-editable, so only listed repositories can be chosen.
        /// </summary>
        private void FillInRepositoryData()
        {
            _ComboBox_Repository.ItemsSource = editorData.RepositoryListSource;
            if (editorData.Repository != null)
            {                
                foreach (ComboBox_RepositorySourceItem repoSourceItem in editorData.RepositoryListSource)
                {
                    if (new RepositoryComparer().Equals(repoSourceItem.Handle, editorData.Repository))
                    {
                        _ComboBox_Repository.SelectedItem = repoSourceItem;
                    }
                }
            }
            
            _ComboBox_Repository.IsEditable = false;
        }

        /// <summary>
        /// Hides the button and text used for workspace visibility and shows the stream visibility
        /// combo and its label instead.
        /// </summary>
        internal void ShowStreamVisibilityControls()
        {
            _Button_Change_Visibility.Visibility = Visibility.Collapsed;
            _TextBlock_Visibility.Visibility = Visibility.Collapsed;
           
            _TextBlock_Visibility_Label.Visibility = Visibility.Visible;
            _ComboBox_Stream_Visiblity.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Picks the explanatory texts above the component and flow-target lists according to
        /// whether a stream or a workspace is being edited.
        /// </summary>
        internal void SetComponentAndFlowTargetLabels(bool isStream)
        {
            if (isStream)
            {
                _Text_Block_ComponentMessage.Text = ScmUILibrary_VSResources.STREAM_COMPONENT_MESSAGE_IN_EDITOR;
                _Text_Block_FlowTargetMessage.Text = ScmUILibrary_VSResources.STREAM_FLOW_TARGET_MESSAGE_IN_EDITOR;
            }
            else
            {
                _Text_Block_ComponentMessage.Text = ScmUILibrary_VSResources.WORKSPACE_COMPONENT_MESSAGE_IN_EDITOR;
                _Text_Block_FlowTargetMessage.Text = ScmUILibrary_VSResources.WORKSPACE_FLOW_TARGET_MESSAGE_IN_EDITOR;
            }
        }

		/// <summary>
		/// Disables every action button. DataLoadedEnableControls and the selection handlers later
		/// enable each button in its own conditions.
		/// </summary>
		internal void DisableControlsAtStartup()
		{
			_Button_Change_Visibility.IsEnabled = false;
			_Button_User_Browse.IsEnabled = false;
			_Button_ChangeComponentOwner.IsEnabled = false;
			_Button_AddComponent.IsEnabled = false;
			_Button_AddFlowTarget.IsEnabled = false;
			_Button_EditFlowTarget.IsEnabled = false;
			_Button_NewComponent.IsEnabled = false;
			_Button_RemoveComponent.IsEnabled = false;
			_Button_RemoveFlowTarget.IsEnabled = false;
			_Button_RenameComponent.IsEnabled = false;
			_Button_SetCurrentFlowTarget.IsEnabled = false;
			_Button_SetDefaultFlowTarget.IsEnabled = false;
			_Button_ShowFiles.IsEnabled = false;
			_Button_ReplaceComponent.IsEnabled = false;
		}
        /// <summary>
        /// Enables only the buttons that need no selection. The repository combo can change only
        /// when creating a new item.
        /// </summary>
        private void DataLoadedEnableControls()
		{
			_Button_Change_Visibility.IsEnabled = true;
			_Button_User_Browse.IsEnabled = true;

			_Button_NewComponent.IsEnabled = true;
			_Button_AddComponent.IsEnabled = true;
			_Button_AddFlowTarget.IsEnabled = true;
			
			if( controller.NewFlag )
			{
				_ComboBox_Repository.IsEnabled = true;
			}
		}

        /// <summary>
        /// Streams are owned by a project area or a team area, which is picked in a process area
        /// dialog. Workspaces are owned by a contributor, which is picked in a contributor dialog.
        /// A dialog result other than true leaves both new areas null, so nothing changes.
        /// </summary>
        private void OnBrowseOwnerClicked(Object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }
            if (editorData.IsStream)
            {
                ProcessAreaPickerDialog dialog = new ProcessAreaPickerDialog(this.Parent, editorData.Repository, true);
                
                WPFUtil.ShowModalDialog(dialog);
                
                ProjectAreaWorkingCopy newProjectArea = null;
                TeamAreaWorkingCopy newTeamArea = null;
                
                if (dialog.DialogResult == true)
                {
                    newProjectArea = dialog.SelectedProjectArea;
                    newTeamArea = dialog.SelectedTeamArea;
                }
                // A team area wins over a project area if the dialog returns both. Moving from
                // project-area ownership, or setting up a new item, swaps the owner and clears the
                // project area. Otherwise dirty is raised only when the team area differs.
                if (newTeamArea != null)
                {
                    if (editorData.OwningProjectArea != null || controller.NewFlag)
                    {                        
                        editorData.OwningTeamArea = newTeamArea;
                        editorData.OwningProjectArea = null;
                        controller.RaisePageDirty(sender, e);
                    }
                    else if (editorData.OwningTeamArea != null && !new TeamAreaComparer().Equals(newTeamArea, editorData.OwningTeamArea))
                    {
                        editorData.OwningTeamArea = newTeamArea;
                        controller.RaisePageDirty(sender, e);
                    }
                    // The visibility list is rebuilt as [parent project area, team area]. Index 0
                    // therefore means PROCESS_AREA_OWNED_PROJECT_SCOPE and index 1 means private
                    // to the team.
                    editorData.StreamVisibilityListSource.Clear();
                    ComboBox_StreamVisibilitySourceItem projectAreaVisibilityItem = new ComboBox_StreamVisibilitySourceItem(newTeamArea.Parent); 
                    ComboBox_StreamVisibilitySourceItem teamAreaVisibilityItem = new ComboBox_StreamVisibilitySourceItem(newTeamArea);
                    editorData.StreamVisibilityListSource.Add(projectAreaVisibilityItem);
                    editorData.StreamVisibilityListSource.Add(teamAreaVisibilityItem);
                    // A stream whose visibility is project scope keeps index 0. Any other non-null
                    // visibility maps to index 1, the team entry.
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
                else if (newProjectArea != null)
                {
                    // Mirrors the team-area case: a switch from team ownership, or a new item,
                    // swaps the owner, while the same kind of owner raises dirty only when the
                    // area differs.
                    if (editorData.OwningTeamArea != null || controller.NewFlag)
                    {
                        editorData.OwningProjectArea = newProjectArea;
                        editorData.OwningTeamArea = null;
                        controller.RaisePageDirty(sender, e);
                    }
                    else if (editorData.OwningProjectArea != null && !new ProjectAreaComparer().Equals(newProjectArea, editorData.OwningProjectArea))
                    {
                        editorData.OwningProjectArea = newProjectArea;
                        controller.RaisePageDirty(sender, e);
                    }

                    // A project-area owner offers one visibility entry, the project area itself,
                    // so index 0 is the only choice.
                    editorData.OwningTeamArea = null;
                    editorData.StreamVisibilityListSource.Clear();
                    editorData.StreamVisibilityListSource.Add(new ComboBox_StreamVisibilitySourceItem(newProjectArea));
                    editorData.SelectedStreamVisibilityIndex = 0;
                }
            }
            else
            {
                ContributorSelectionDialog dialog = new ContributorSelectionDialog(this, editorData.Repository, false, ScmUILibrary_VSResources.SELECT_USERS, ScmUILibrary_VSResources.SELECT_A_USER_FROM_LIST);
                
                WPFUtil.ShowModalDialog(dialog);

                // Changes are applied only when the dialog result is true.
                if (dialog.DialogResult == true)
                {
                    List<ContributorWorkingCopy> contributors = dialog.GetSelectedContributors();
                    // Only a single selection counts. When the current owning contributor is null,
                    // a picked owner is always applied.
                    if (contributors.Count == 1 && (editorData.OwningContributor == null || !contributors[0].ItemId.Equals(editorData.OwningContributor.ItemId)))
                    {
                        editorData.OwningContributor = contributors[0];
                        controller.RaisePageDirty(sender, e);
                    }
                }
            }
        }

        /// <summary>
        /// Only workspaces use this dialog; stream visibility uses the combo instead. The dialog
        /// edits a VisibilityData seeded with the current visibility, scope and connected project
        /// areas. Dirty is raised only when a current value exists and differs from the dialog's
        /// value. VisibilityChanged is set after the dialog closes, whatever its result.
        /// </summary>
        private void OnClickChangeVisibilityButton(Object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }
            if (!editorData.IsStream)
            {
                VisibilityData visibilityData = new VisibilityData();
                visibilityData.Visibility = editorData.WorkspaceVisibility;
                visibilityData.ProjectAreaScope = editorData.ProjectAreaScope;
                List<ProjectAreaWorkingCopy> list =  ProcessClient.DefaultInstance.GetConnectedProjectAreas(editorData.Repository);
                visibilityData.ProjectAreasInScope.AddRange(list);
                WorkspacePermissionDialog dialog = new WorkspacePermissionDialog(this.Parent, visibilityData);
                WPFUtil.ShowModalDialog(dialog);
                
                if (dialog.DialogResult == true)
                {
                    // check for changes
                    if (editorData.WorkspaceVisibility != null && !editorData.WorkspaceVisibility.Equals(visibilityData.Visibility))
                    {
                        controller.RaisePageDirty(sender, e);
                    }
                    if (editorData.ProjectAreaScope != null && !editorData.ProjectAreaScope.Equals(visibilityData.ProjectAreaScope))
                    {
                        controller.RaisePageDirty(sender, e);
                    } 
                    editorData.WorkspaceVisibility = visibilityData.Visibility;
                    // The project area scope is kept only for CONTRIBUTOR_OWNED_PROJECT_SCOPE.
                    // Every other visibility clears it.
                    if (!visibilityData.Visibility.Equals(VisibilityData.CONTRIBUTOR_OWNED_PROJECT_SCOPE))
                    {
                        editorData.ProjectAreaScope = null;
                    }
                    else
                    {
                        editorData.ProjectAreaScope = visibilityData.ProjectAreaScope;
                    }                    
                }
                editorData.VisibilityChanged = true;
            }
        }

        /// <summary>
        /// Maps the selected entry to a visibility constant: a project area gives
        /// PROCESS_AREA_OWNED_PROJECT_SCOPE and a team area gives TEAM_AREA_OWNED_PRIVATE_SCOPE. A
        /// null selection, as after the list is cleared, changes nothing and leaves
        /// VisibilityChanged untouched.
        /// </summary>
        private void _Stream_Visibility_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox_StreamVisibilitySourceItem visibilityItem = _ComboBox_Stream_Visiblity.SelectedItem as ComboBox_StreamVisibilitySourceItem;
            VisibilityProcessArea visibilityArea = null;
            if (visibilityItem != null)
            {
                visibilityArea = visibilityItem.Handle;
            }
           
            if (visibilityArea != null)
            {
                // New items, and any selection after the first on an existing stream, raise dirty
                // when the constant changes.
                if (initializedStreamVisibility || controller.NewFlag)
                {   
                    bool changed = false;
                    if (visibilityArea.IsProjectArea)
                    {
                        if (!VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE.Equals(editorData.StreamVisibility))
                        {
                            changed = true;
                            editorData.StreamVisibility = VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE;
                        }
                    }
                    else
                    {
                        if (!VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE.Equals(editorData.StreamVisibility))
                        {
                            changed = true;
                            editorData.StreamVisibility = VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE;
                        }
                    }
                    if (changed)
                    {
                        controller.RaisePageDirty(sender, e);
                    }
                }
                else
                {
                    // First selection on an existing stream: the value is aligned silently and
                    // initializedStreamVisibility is set.
                    if (visibilityArea.IsProjectArea)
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
                    initializedStreamVisibility = true;
                }
                editorData.VisibilityChanged = true;
            }
        }  

        /// <summary>
        /// Applies a newly picked repository when one is selected and it differs from the current
        /// one. The owner resets to OWNER_NONE. For new items the login button is refreshed and
        /// dirty is raised.
        /// </summary>
        private void _ComboBox_Repository_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_ComboBox_Repository.SelectedItem != null)
            {
				if( initialized || controller.NewFlag )
				{
					ComboBox_RepositorySourceItem selected = _ComboBox_Repository.SelectedItem as ComboBox_RepositorySourceItem;
					
					// Default equality on the repository handle is used here, not
					// RepositoryComparer.
					if( selected != null && !EqualityComparer<ITeamRepository>.Default.Equals(editorData.Repository, selected.Handle) )
					{
						editorData.Repository = selected.Handle;
						editorData.Owner = ScmUILibrary_VSResources.OWNER_NONE;

						if( controller.NewFlag )
						{
                            if (editorData.Repository.State != TeamRepositoryState.STATE_LOGGED_IN)
                            {
                                _Button_Login.IsEnabled = true;
                            }
                            else
                            {
                                _Button_Login.IsEnabled = false;
                            }

							controller.RaisePageDirty(sender,e);
						}
					}
				}
            }
        }

        private void ListBox_Components_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Button rules: no selection disables the component actions. A single selection enables
        /// Remove, plus Rename, Show Files, Change Owner and Replace when IsExistingComponent is
        /// true. Several selections enable only Remove. For example, a single entry just added by
        /// the New Component button gets Remove only.
        /// </summary>
        private void OnSelectComponent(object sender, SelectionChangedEventArgs e)
        {
            selectedComponents.Clear();
            for (int i = 0; i < _ListBox_Components.SelectedItems.Count; i++)
            {
                ListBox_ComponentDetailItem item = _ListBox_Components.SelectedItems[i] as ListBox_ComponentDetailItem;
                selectedComponents.Add(item);
            }
            
            if (_ListBox_Components.SelectedItems.Count == 0)
            {
                //disable remove, rename, show repository files, change owner
                _Button_RemoveComponent.IsEnabled = false;
                _Button_RenameComponent.IsEnabled = false;
                _Button_ShowFiles.IsEnabled = false;
                _Button_ChangeComponentOwner.IsEnabled = false;
                _Button_ReplaceComponent.IsEnabled = false;
            }
            else if (_ListBox_Components.SelectedItems.Count == 1)
            {
                //enable remove, and for existing components enable rename, show respository files, change owner
                _Button_RemoveComponent.IsEnabled = true;
                if (_ListBox_Components.SelectedItem is ListBox_ComponentDetailItem)
                {
                    ListBox_ComponentDetailItem comp = _ListBox_Components.SelectedItem as ListBox_ComponentDetailItem;
                    if (editorData.IsExistingComponent(comp))
                    {
                        _Button_RenameComponent.IsEnabled = true;
                        _Button_ShowFiles.IsEnabled = true;
                        _Button_ChangeComponentOwner.IsEnabled = true;
                        _Button_ReplaceComponent.IsEnabled = true;
                    }
                    else
                    {
                        _Button_RenameComponent.IsEnabled = false;
                        _Button_ShowFiles.IsEnabled = false;
                        _Button_ChangeComponentOwner.IsEnabled = false;
                        _Button_ReplaceComponent.IsEnabled = false;
                    }
                }
            }
            else
            {
                _Button_RemoveComponent.IsEnabled = true;
                _Button_RenameComponent.IsEnabled = false;
                _Button_ShowFiles.IsEnabled = false;
                _Button_ChangeComponentOwner.IsEnabled = false;
                _Button_ReplaceComponent.IsEnabled = false;
            }
        }

        /// <summary>
        /// A null name from the dialog means nothing was created. Otherwise the name is queued in
        /// NewComponents and shown as a placeholder entry formatted with COMPONENT_TO_ADD_TAG. That
        /// entry has no component id, so removal later matches it by name.
        /// </summary>
        private void OnClickNewComponentButton(Object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }

            CreateNewComponentDialog dlg = new CreateNewComponentDialog(this.Parent, true);
            string newComponentName = dlg.CreateNewComponentInEditMode();
            if (newComponentName != null)
            {
                editorData.ComponentChanges.NewComponents.Add(newComponentName);
                editorData.ComponentChanges.ComponentChangesPresent = true;
                ListBox_ComponentDetailItem newComponentItem = new ListBox_ComponentDetailItem(
                    String.Format(ScmUILibrary_VSResources.COMPONENT_TO_ADD_TAG, newComponentName));
                editorData.ComponentListSource.Add(newComponentItem);
                controller.RaisePageDirty(sender, e);
            }
            Sort(_ListBox_Components);            
        }

        /// <summary>
        /// Clearing first keeps repeated calls from stacking sort descriptions, leaving a single
        /// ascending sort on each item's Name property.
        /// </summary>
        private void Sort(ListBox componentList)
        {
            SortDescription sd = new SortDescription("Name", ListSortDirection.Ascending);
            componentList.Items.SortDescriptions.Clear();
            componentList.Items.SortDescriptions.Add(sd);
        }

        /// <summary>
        /// Ids of the listed components are passed to the wizard, skipping placeholders without an
        /// id. The wizard is given eventsKey, and its results come back through mediator events
        /// that this tab filters by that key. The local controller shadows the field inside the
        /// block.
        /// </summary>
        private void OnClickAddComponentButton(Object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }

            List<string> currentComponentIds = new List<string>();
            foreach (ListBox_ComponentDetailItem item in editorData.ComponentListSource)
            {
                if (item.ComponentId != null)
                {
                    currentComponentIds.Add(item.ComponentId);
                }
            }
            {
                AddComponentWizardController controller = new AddComponentWizardController(this.Parent, editorData.Repository, editorData.Workspace, currentComponentIds,
                                                                        null, false, this.eventsKey, true);
                controller.Show();
                editorData.LoadCheckBoxEnabled = true;
                Sort(_ListBox_Components);
            }
        }

        private void FillInComponentData()
        {
			_ListBox_Components.ItemsSource = editorData.ComponentListSource;
        }

        /// <summary>
        /// Selects the index of the first entry matching the stored visibility. For example, with
        /// the list [project area, team area] and TEAM_AREA_OWNED_PRIVATE_SCOPE, the team entry at
        /// index 1 is chosen. The team-scope search runs whether or not the item is a stream.
        /// </summary>
        private void FillInStreamVisibilityData()
        {
            // stream visibility
            if (editorData.IsStream)
            {
                _ComboBox_Stream_Visiblity.ItemsSource = editorData.StreamVisibilityListSource;
                if (editorData.StreamVisibility != null && editorData.StreamVisibility.Equals(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE))
                {
                    int i = 0;
                    foreach (ComboBox_StreamVisibilitySourceItem item in editorData.StreamVisibilityListSource)
                    {
                        if (item.Handle.IsProjectArea)
                        {
                            editorData.SelectedStreamVisibilityIndex = i;
                            break;
                        }
                        i++;
                    }
                }
            }

            if (editorData.StreamVisibility != null && editorData.StreamVisibility.Equals(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE))
            {
                int i = 0;
                foreach (ComboBox_StreamVisibilitySourceItem item in editorData.StreamVisibilityListSource)
                {
                    if (!item.Handle.IsProjectArea)
                    {
                        editorData.SelectedStreamVisibilityIndex = i;
                        break;
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Selected entries are split into ids, for entries carrying a component id, and names, for
        /// placeholders of new components. The split is done before anything is removed, because
        /// removing items from the bound source changes SelectedItems. Both the list and editorData
        /// are then updated by id and by name.
        /// </summary>
        private void OnClickRemoveComponentButton(Object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }

            List<String> componentIdList = new List<String>();
            List<String> componentNameList = new List<String>();
            for (int i = 0; i < _ListBox_Components.SelectedItems.Count; i++)
            {
                Object item = _ListBox_Components.SelectedItems[i];
                if (item is ListBox_ComponentDetailItem)
                {
                    ListBox_ComponentDetailItem comp = item as ListBox_ComponentDetailItem;
                    editorData.ComponentChanges.ComponentChangesPresent = true;
                    if (comp.ComponentId != null)
                    {
                        componentIdList.Add(comp.ComponentId);
                    }
                    else
                    {
                        componentNameList.Add(comp.Name);
                    }
                }
            }
            foreach (string compId in componentIdList)
            {
                WorkspaceEditorUtil.RemoveComponentById(editorData.ComponentListSource, compId);
            }
            foreach (string compName in componentNameList)
            {
                WorkspaceEditorUtil.RemoveComponentByName(editorData.ComponentListSource, compName);
            }
            editorData.RemoveComponentsExistingInRepository(componentIdList);
            editorData.RemoveNewComponents(componentNameList);
            editorData.ComponentChanges.ComponentChangesPresent = true;
            controller.RaisePageDirty(sender, e);
        }

        /// <summary>
        /// On a non-empty result, the component handle is renamed, its list text is reset from
        /// LongDisplayName, and it is added to RenamedComponents. The changes flag and dirty are
        /// set even when the dialog is cancelled.
        /// </summary>
        private void OnClickRenameComponentButton(Object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }

            ListBox_ComponentDetailItem item = _ListBox_Components.SelectedItem as ListBox_ComponentDetailItem;
            if (item != null)
            {
                string currentName = item.Handle.Name;
                string prompt = ScmUILibrary_VSResources.ENTER_COMPONENT_NAME;
                InputDialog dialog = new InputDialog(this.Parent, ScmUILibrary_VSResources.RENAME_TITLE, prompt, currentName);
                WPFUtil.ShowModalDialog(dialog);
                if (!string.IsNullOrEmpty(dialog.Result))
                {
                    item.Handle.SetName(dialog.Result);
                    WorkspaceEditorUtil.RenameComponent(editorData.ComponentListSource, item.ComponentId, item.Handle.LongDisplayName);
                    editorData.AddToRenamedList(editorData.ComponentChanges.RenamedComponents, item.Handle);
                }
                editorData.ComponentChanges.ComponentChangesPresent = true;
                controller.RaisePageDirty(sender, e);
            }
        }

        /// <summary>
        /// Finds the repository file browser tool window through the global service provider,
        /// null-checking each step. The login check runs only once a browser view exists. The
        /// edited workspace and selected component are then wrapped, and the browser is loaded with
        /// that component's contents.
        /// </summary>
        private void OnClickShowRepositoryFilesButton(Object sender, RoutedEventArgs e)
        {
            IRepositoryFileBrowserToolWindowProvider toolWindowProvider = Package.GetGlobalService(typeof(SRepositoryFileBrowserToolWindowProvider)) as IRepositoryFileBrowserToolWindowProvider;

            if (toolWindowProvider != null)
            {
                RepositoryFileBrowserToolWindow fileBrowserWindow = toolWindowProvider.GetToolWindow_FileBrowser();

                if (fileBrowserWindow != null)
                {
                    com.ibm.team.scm.ui.filebrowser.view.RepositoryBrowserView browserView = fileBrowserWindow.GetFileBrowserView();

                    if (browserView != null)
                    {
                        if (DisplayMessageIfNotLoggedIn())
                        {
                            return;
                        }

                        ListBox_ComponentDetailItem item = _ListBox_Components.SelectedItem as ListBox_ComponentDetailItem;
                        if (item != null)
                        {
                            ComponentWorkingCopy currentComponent = item.Handle;

                            
                            WorkspaceWrapper workspaceWrapper = new WorkspaceWrapper(editorData.Repository.ConnectionInfo.RepositoryURI,
                                editorData.Workspace.ItemId, editorData.Workspace.Name, editorData.Workspace, null, editorData.IsStream);        
                            if (currentComponent != null)
                            {
                                ComponentWrapper componentWrapper = new ComponentWrapper(workspaceWrapper, currentComponent.ItemId, currentComponent.Name, null);

                                var browserParms = com.ibm.team.scm.ui.filebrowser.handlers.HandlerUtil.ShowFileInputFromComponent(componentWrapper);

                                browserView.LabelContent = componentWrapper.ComponentName;
                                browserView.LoadContents(browserParms);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Before asking, the handle's owner is reset from the matching ExistingComponents entry,
        /// so OldOwnerId reflects the owner stored in the repository. After confirmation and a
        /// successful picker, exactly one owner kind is applied, and the component visibility is
        /// set to match.
        /// </summary>
        private void OnClickChangeComponentOwnerButton(Object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }

            ComponentWorkingCopy currentComponent;
            ListBox_ComponentDetailItem item = _ListBox_Components.SelectedItem as ListBox_ComponentDetailItem;

            if (item != null)
            {
                string itemId = item.Handle.ItemId;
                foreach (ComponentWorkingCopy wc in editorData.ExistingComponents)
                {
                    if (wc.ItemId.Equals(itemId))
                    {
                        item.Handle.Owner = wc.Owner;
                    }
                }
                currentComponent = item.Handle;

                MessageBoxResult result = MessageDialog.OkCancel(this, ScmUILibrary_VSResources.CHANGE_COMPONENT_OWNERSHIP_TITLE,
                  ScmUILibrary_VSResources.CONFIRM_CHANGE_COMPONENT_OWNER_MESSAGE, MessageBoxResult.OK);

                if (result == MessageBoxResult.OK)
                {
                    ComponentOwnerPickerDialog ownerDialog = new ComponentOwnerPickerDialog(this, editorData.Repository);
                    bool? bReturn = WPFUtil.ShowModalDialog(ownerDialog);

                    if (bReturn == true)
                    {
                        ComponentOwnerWorkingCopy newOwner = null;
                        String oldOwnerId = currentComponent.OwnerId;
                        ComponentOwnerChange ownerChange = new ComponentOwnerChange();
                        ownerChange.Component = currentComponent;
                        ownerChange.OldOwnerId = oldOwnerId;
                        string ownerId = null;
                        string ownerName = null;

                        // A contributor owner makes the component private. A team area restricted
                        // to itself gets team-private scope; otherwise the scope is the team's
                        // parent project area. When neither is selected, the project area branch
                        // sets project scope on that area.
                        if (ownerDialog.SelectedContributor != null)
                        {
                            ownerChange.OwningContributor = ownerDialog.SelectedContributor;
                            ownerId = ownerChange.OwningContributor.ItemId;
                            ownerName = ownerChange.OwningContributor.Name;
                            newOwner = new ComponentOwnerWorkingCopy(ownerId, ownerName);
                            currentComponent.SetVisibility(new SourceArtifactVisibility(VisibilityData.PRIVATE_SCOPE,
                                                                       null));
                        }
                        else if (ownerDialog.SelectedTeamArea != null)
                        {
                            ownerChange.OwningTeamArea = ownerDialog.SelectedTeamArea;
                            ownerId = ownerChange.OwningTeamArea.ItemId;
                            ownerName = ownerChange.OwningTeamArea.Name;
                            newOwner = new ComponentOwnerWorkingCopy(ownerId, ownerName, FilesystemClient.TEAM_AREA);
                            if (ownerDialog.RestrictedToTeamArea)
                            {
                                currentComponent.SetVisibility(new SourceArtifactVisibility(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE,
                                                                          null));
                            }
                            else
                            {
                                currentComponent.SetVisibility(new SourceArtifactVisibility(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE,
                                                                  ownerDialog.SelectedTeamArea.Parent.DTO.ItemId));
                                newOwner.OptionalProjectAreaName = ownerDialog.SelectedTeamArea.Parent.DTO.Name;
                            }
                        }
                        else
                        {
                            ownerChange.OwningProjectArea = ownerDialog.SelectedProjectArea;
                            ownerId = ownerChange.OwningProjectArea.DTO.ItemId;
                            ownerName = ownerChange.OwningProjectArea.DTO.Name;
                            newOwner = new ComponentOwnerWorkingCopy(ownerId, ownerName, FilesystemClient.PROJECT_AREA);
                            newOwner.OptionalProjectAreaName = ownerDialog.SelectedProjectArea.DTO.Name;
                            currentComponent.SetVisibility(new SourceArtifactVisibility(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE,
                                                              ownerDialog.SelectedProjectArea.DTO.ItemId));
                        }
                        // The list entry is renamed from LongDisplayName, which reflects the new
                        // owner, and the change is queued in ComponentsThatChangedOwner.
                        currentComponent.Owner = newOwner;
                        WorkspaceEditorUtil.RenameComponent(editorData.ComponentListSource, currentComponent.ItemId, currentComponent.LongDisplayName);
                        editorData.AddToChangeOwnerList(editorData.ComponentChanges.ComponentsThatChangedOwner, ownerChange);

                        editorData.ComponentChanges.ComponentChangesPresent = true;
                        controller.RaisePageDirty(sender, e);
                    }
                }                
            }
        }

        /// <summary>
        /// Needs a selected component. The add-component wizard is reused with the replace flag set
        /// and the current component, and its results return through the same eventsKey-filtered
        /// events.
        /// </summary>
        private void OnClickReplaceComponentButton(Object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }

            ListBox_ComponentDetailItem item = _ListBox_Components.SelectedItem as ListBox_ComponentDetailItem;
            ComponentWorkingCopy currentComponent = null;

            if (item != null)
            {
                currentComponent = item.Handle;
            }
            else
            {
                return;
            }

            List<string> currentComponentIds = new List<string>();
            foreach (ListBox_ComponentDetailItem componentListItem in editorData.ComponentListSource)
            {
                if (componentListItem.ComponentId != null)
                {
                    currentComponentIds.Add(componentListItem.ComponentId);
                }
            }

            AddComponentWizardController controller = new AddComponentWizardController(this.Parent, editorData.Repository, editorData.Workspace, currentComponentIds,
                                                                        currentComponent, true, this.eventsKey, true);
            controller.Show();
            editorData.LoadCheckBoxEnabled = true;
        }

        /// <summary>
        /// Handles only events carrying this tab's eventsKey, so other editors' wizard results are
        /// ignored. Any list entry with the same component id is removed before the new entry is
        /// added, so an add or replace leaves one entry per component.
        /// </summary>
        private void WorkspaceComponentsAddedInEditor(object sender, com.ibm.team.scm.common.events.AddWorkspaceComponentsInEditorEventArgs e)
        {
            if (eventsKey.Equals(e.eventsKey))
            {
                editorData.AddWorkspaceComponents(e.selectedComponents);                
                editorData.ComponentChanges.ComponentChangesPresent = true;
                foreach (ComponentWorkingCopy wc in e.selectedComponents)
                {
                    string displayText = String.Format(ScmUILibrary_VSResources.COMPONENT_TO_ADD_FROM_TAG, wc.Name, e.seedWorkspace.Name);
                    // Replace operations use the replace text instead of the add text.
                    if (e.replace)
                    {
                        displayText = String.Format(ScmUILibrary_VSResources.COMPONENT_TO_REPLACE_FROM_TAG, wc.Name, e.seedWorkspace.Name);
                    }
                    WorkspaceEditorUtil.RemoveComponentById(editorData.ComponentListSource, wc.ItemId);
                    ListBox_ComponentDetailItem compItem = new ListBox_ComponentDetailItem(displayText, wc.ItemId);
                    editorData.ComponentListSource.Add(compItem);
                }
                controller.RaisePageDirty(sender, e);
            }
        }
        /// <summary>
        /// Same per-component pattern as WorkspaceComponentsAddedInEditor. Here the label shows
        /// each component's baseline id and name.
        /// </summary>
        private void SnapshotAddedInEditor(object sender, AddSnapshotInEditorEventArgs e)
        {
            if (eventsKey.Equals(e.eventsKey))
            {
                editorData.AddBaselinedComponents(e.baselinedComponents);

                editorData.ComponentChanges.ComponentChangesPresent = true;
                foreach (BaselinedComponent component in e.baselinedComponents)
                {
                    String baselineDisplayText = String.Format(ScmUILibrary_VSResources.BASELINE_DISPLAY, component.Baseline.Id, component.Baseline.Name);
                    string displayText = String.Format(ScmUILibrary_VSResources.COMPONENT_TO_ADD_FROM_BASELINE_TAG, component.ComponentName, baselineDisplayText);
                    if (e.replace)
                    {
                        displayText = String.Format(ScmUILibrary_VSResources.COMPONENT_TO_REPLACE_FROM_BASELINE_TAG, component.ComponentName, baselineDisplayText);
                    }
                    WorkspaceEditorUtil.RemoveComponentById(editorData.ComponentListSource, component.ComponentId);
                    ListBox_ComponentDetailItem compItem = new ListBox_ComponentDetailItem(displayText, component.ComponentId);
                    editorData.ComponentListSource.Add(compItem);
                }
                controller.RaisePageDirty(sender, e);
            }
        }
        /// <summary>
        /// Wraps the single baselined component in a list so that AddBaselinedComponents, which
        /// takes a list, can be reused. Any existing entry with the same id is then replaced.
        /// </summary>
        private void BaselinedComponentAddedInEditor(object sender, AddBaselinedComponentInEditorEventArgs e)
        {
            if (eventsKey.Equals(e.eventsKey))
            {
                editorData.ComponentChanges.ComponentChangesPresent = true;
                List<BaselinedComponent> compList = new List<BaselinedComponent>();
                compList.Add(e.baselinedComponent);                
                editorData.AddBaselinedComponents(compList);

                String baselineDisplayText = String.Format(ScmUILibrary_VSResources.BASELINE_DISPLAY, e.baselinedComponent.Baseline.Id, e.baselinedComponent.Baseline.Name);
                string displayText = String.Format(ScmUILibrary_VSResources.COMPONENT_TO_ADD_FROM_BASELINE_TAG, e.baselinedComponent.ComponentName, baselineDisplayText);
                if (e.replace)
                {
                    displayText = String.Format(ScmUILibrary_VSResources.COMPONENT_TO_REPLACE_FROM_BASELINE_TAG, e.baselinedComponent.ComponentName, baselineDisplayText);
                }
                WorkspaceEditorUtil.RemoveComponentById(editorData.ComponentListSource, e.baselinedComponent.ComponentId);
                ListBox_ComponentDetailItem compItem = new ListBox_ComponentDetailItem(displayText, e.baselinedComponent.ComponentId);
                editorData.ComponentListSource.Add(compItem);

                controller.RaisePageDirty(sender, e);
            }
        }
        /// <summary>
        /// Raised by the controller for this workspace. When the Load box is checked, it opens the
        /// load wizard for the added component ids.
        /// </summary>
        private void Components_Added(object sender, ComponentOperationEventArgs e)
        {
            if (editorData.Workspace != null && e.workspace.ItemId.Equals(editorData.Workspace.ItemId))
            {

                if (_CheckBox_Load.IsChecked == true)
                {
                    LoadWizardData loadDataParms = new LoadWizardData(this.Parent, editorData.Repository, editorData.Workspace.ItemId,
                        e.componentIds.ToArray(), LoadWizardData.LoadRepoOption.LOAD_CONFIGUTATION);
                    loadDataParms.Show();
                }
            }
        }

        //*****FLOW TARGETS**** 

        private void ListBox_Flow_Targets_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// A single selection enables Remove, Set Current and Set Default, plus Edit for existing
        /// targets. Several selections set only Remove to enabled, and the other buttons keep the
        /// state the previous selection left.
        /// </summary>
        private void OnSelectFlowTarget(object sender, SelectionChangedEventArgs e)
        {
            selectedFlowTargets.Clear();
            for (int i = 0; i < _ListBox_FlowTargets.SelectedItems.Count; i++)
            {
                ListBox_FlowTargetDetailItem item = _ListBox_FlowTargets.SelectedItems[i] as ListBox_FlowTargetDetailItem;
                selectedFlowTargets.Add(item);
            }

            if (_ListBox_FlowTargets.SelectedItems.Count == 0)
            {
                _Button_RemoveFlowTarget.IsEnabled = false;
                _Button_SetCurrentFlowTarget.IsEnabled = false;
                _Button_SetDefaultFlowTarget.IsEnabled = false;
                _Button_EditFlowTarget.IsEnabled = false;
            }
            else if (_ListBox_FlowTargets.SelectedItems.Count == 1)
            {
                _Button_RemoveFlowTarget.IsEnabled = true;
                _Button_SetCurrentFlowTarget.IsEnabled = true;
                _Button_SetDefaultFlowTarget.IsEnabled = true;
                if (editorData.IsExistingFlowTarget(selectedFlowTargets[0]))
                {
                    _Button_EditFlowTarget.IsEnabled = true;
                }
                else
                {
                    _Button_EditFlowTarget.IsEnabled = false;
                }
            }
            else
            {
                _Button_RemoveFlowTarget.IsEnabled = true;
            }
        }

        /// <summary>
        /// The picker works on the repository found by the edited repository's URI. The chosen
        /// workspace or stream becomes a flow target keyed by repository URI and item id. Any entry
        /// with the same id is replaced, and a target that ends up alone in the list becomes both
        /// current and default. For example, adding to an empty list gives Count 1, so both flags
        /// and both FlowTargetChanges fields point at the new target.
        /// </summary>
        private void OnClickAddFlowTargetButton(Object sender, RoutedEventArgs e)
        {

            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }

            ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(editorData.Repository.ConnectionInfo.RepositoryURI);
            WorkspaceStreamPickerDataContext dataContext = new WorkspaceStreamPickerDataContext(repository, true);
            WorkspaceStreamPickerDialog dialog = new WorkspaceStreamPickerDialog(this.Parent, dataContext);

            WPFUtil.ShowModalDialog(dialog);

            if (dialog.DialogResult == true)
            {
                BasicWorkspaceDetails remoteWorkspace = dialog.SelectedWorkspace;
                
                // convert to FlowTargetWorkingCopy
                if (remoteWorkspace != null)
                {
                    FlowTargetWorkingCopy targetWorkingCopy = new FlowTargetWorkingCopy(dataContext.SearchCriteria.Repository.ConnectionInfo.RepositoryURI,
                                                                        remoteWorkspace.ItemId);
                    targetWorkingCopy.Name = remoteWorkspace.Name;
                    targetWorkingCopy.IsStream = remoteWorkspace.Stream;
                    WorkspaceEditorUtil.RemoveFlowTargetById(editorData.FlowTargetListSource, targetWorkingCopy.ItemId);                                    
                    ListBox_FlowTargetDetailItem newFlowTargetItem = new ListBox_FlowTargetDetailItem(targetWorkingCopy);

                    editorData.FlowTargetListSource.Add(newFlowTargetItem);
                    editorData.AddFlowTarget(targetWorkingCopy);
                    if (editorData.FlowTargetListSource.Count == 1)
                    {
                        //only on target so make it the default
                        targetWorkingCopy.CurrentFlow = true;
                        targetWorkingCopy.DefaultFlow = true;
                        editorData.FlowTargetChanges.NewCurrentFlowTarget = targetWorkingCopy;
                        editorData.FlowTargetChanges.NewDefaultFlowTarget = targetWorkingCopy;
                    }

                    editorData.FlowTargetChanges.FlowTargetChangesPresent = true;
                    controller.RaisePageDirty(sender, e);
                }
            }
            Sort(_ListBox_FlowTargets);
        }

        /// <summary>
        /// Handles are collected before any entry is removed, because removing from the bound
        /// source changes SelectedItems. The targets are then dropped from the list and from
        /// editorData.
        /// </summary>
        private void OnClickRemoveFlowTargetButton(Object sender, RoutedEventArgs e)
        {

            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }

            List<FlowTargetWorkingCopy> wcList = new List<FlowTargetWorkingCopy>();

            for (int i = 0; i < _ListBox_FlowTargets.SelectedItems.Count; i++)
            {
                Object item = _ListBox_FlowTargets.SelectedItems[i];
                if (item is ListBox_FlowTargetDetailItem)
                {
                    ListBox_FlowTargetDetailItem targetItem = item as ListBox_FlowTargetDetailItem;
                    wcList.Add(targetItem.Handle);
                }
            }

            foreach (FlowTargetWorkingCopy wc in wcList)
            {
                WorkspaceEditorUtil.RemoveFlowTargetById(editorData.FlowTargetListSource, wc.ItemId);
            }

            editorData.RemoveFlowTargetsFromEditorDataContext(wcList);

            editorData.FlowTargetChanges.FlowTargetChangesPresent = true;
            controller.RaisePageDirty(sender, e);
        }

        /// <summary>
        /// The target's scoped component ids are replaced wholesale by the dialog's selection. The
        /// target is then queued in FlowTargetScopeChanges and its list details are updated.
        /// </summary>
        private void OnClickEditFlowTargetButton(Object sender, RoutedEventArgs e)
        {

            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }

            ListBox_FlowTargetDetailItem item = _ListBox_FlowTargets.SelectedItem as ListBox_FlowTargetDetailItem;
            if (item != null)
            {
                FlowTargetWorkingCopy currentFlowTarget = item.Handle;

                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(currentFlowTarget.RepositoryUri);
                EditFlowTargetDialog dialog = new EditFlowTargetDialog(this.Parent, repository, currentFlowTarget);

                bool? bReturn = WPFUtil.ShowModalDialog(dialog);

                if (bReturn == true)
                {
                    List<string> selectedComponents = dialog.SelectedComponents;
                    FlowTargetWorkingCopy wc = item.Handle;
                    currentFlowTarget.ScopedComponentItemIds.Clear();
                    currentFlowTarget.ScopedComponentItemIds.AddRange(dialog.SelectedComponents);
                    editorData.FlowTargetChanges.FlowTargetScopeChanges.Add(wc);
                    editorData.FlowTargetChanges.FlowTargetChangesPresent = true;
                    editorData.UpdateFlowTargetDetailsForTarget(currentFlowTarget);
                    controller.RaisePageDirty(sender, e);
                }
            }
        }

        /// <summary>
        /// Clears DefaultFlow on every target and resets each label from DisplayName, so the list
        /// shows the flag. It then sets the flag on the selected target, which leaves exactly one
        /// default.
        /// </summary>
        private void OnClickSetDefaultFlowTargetButton(Object sender, RoutedEventArgs e)
        {
            
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }

            ListBox_FlowTargetDetailItem item = _ListBox_FlowTargets.SelectedItem as ListBox_FlowTargetDetailItem;

            // unset old default
            foreach (ListBox_FlowTargetDetailItem flowItem in editorData.FlowTargetListSource)
            {
                if (flowItem.Handle.DefaultFlow)
                {
                    flowItem.Handle.DefaultFlow = false;
                    flowItem.Name = flowItem.Handle.DisplayName;
                }
            }

            // set new
            item.Handle.DefaultFlow = true;
            item.Name = item.Handle.DisplayName;

            editorData.FlowTargetChanges.NewDefaultFlowTarget = item.Handle;
            editorData.FlowTargetChanges.FlowTargetChangesPresent = true;
            controller.RaisePageDirty(sender, e);
        }

        /// <summary>
        /// Same scheme as the default flag: one current flow target, with labels rebuilt from
        /// DisplayName.
        /// </summary>
        private void OnClickSetCurrentFlowTargetButton(Object sender, RoutedEventArgs e)
        {
            if (DisplayMessageIfNotLoggedIn())
            {
                return;
            }

            ListBox_FlowTargetDetailItem item = _ListBox_FlowTargets.SelectedItem as ListBox_FlowTargetDetailItem;

            // unset old current
            foreach (ListBox_FlowTargetDetailItem flowItem in editorData.FlowTargetListSource)
            {
                if (flowItem.Handle.CurrentFlow)
                {
                    flowItem.Handle.CurrentFlow = false;
                    flowItem.Name = flowItem.Handle.DisplayName;
                }
            }

            // set new
            item.Handle.CurrentFlow = true;
            item.Name = item.Handle.DisplayName;

            editorData.FlowTargetChanges.NewCurrentFlowTarget = item.Handle;
            editorData.FlowTargetChanges.FlowTargetChangesPresent = true;
            controller.RaisePageDirty(sender, e);
        }

        private void FillInFlowTargetData()
        {
			_ListBox_FlowTargets.ItemsSource = editorData.FlowTargetListSource;
        }

        /// <summary>
        /// ScmEventMediator.DefaultInstance is shared, so these handlers keep the tab subscribed
        /// until Cleanup runs. Several mediator events share the RefreshComponents overloads, which
        /// the event argument type selects.
        /// </summary>
        private void SetupSubscriptions()
        {
			editorData.ComponentListSource.CollectionChanged += new NotifyCollectionChangedEventHandler(ComponentListSource_CollectionChanged);
			editorData.FlowTargetListSource.CollectionChanged += new NotifyCollectionChangedEventHandler(FlowTargetListSource_CollectionChanged);
			controller.ComponentAddedInEditor += new EventHandler<ComponentOperationEventArgs>(Components_Added);
			ScmEventMediator.DefaultInstance.BaselinedComponentAddedInEditor +=new EventHandler<AddBaselinedComponentInEditorEventArgs>(BaselinedComponentAddedInEditor);
			ScmEventMediator.DefaultInstance.SnapshotAddedInEditor +=new EventHandler<AddSnapshotInEditorEventArgs>(SnapshotAddedInEditor);
            ScmEventMediator.DefaultInstance.WorkspaceComponentsAddedInEditor += new EventHandler<AddWorkspaceComponentsInEditorEventArgs>(WorkspaceComponentsAddedInEditor);
			ScmEventMediator.DefaultInstance.ComponentDeleted += new EventHandler<ComponentOperationEventArgs>(RefreshComponents);
            ScmEventMediator.DefaultInstance.ComponentAccessChanged += new EventHandler<ChangeComponentAccessOperationEventArgs>(RefreshComponents);
            ScmEventMediator.DefaultInstance.ComponentOwnerChanged += new EventHandler<ChangeComponentOwnerOperationEventArgs>(RefreshComponents);
			ScmEventMediator.DefaultInstance.ComponentCreated += new EventHandler<ComponentOperationEventArgs>(RefreshComponents);
			ScmEventMediator.DefaultInstance.ComponentRenamed +=new EventHandler<ComponentOperationEventArgs>(RefreshComponents);
			ScmEventMediator.DefaultInstance.WorkspaceRefreshed += new EventHandler<WorkspaceOperationEventArgs>(WorkspaceRefreshed);
			ScmEventMediator.DefaultInstance.StreamRefreshed += new EventHandler<StreamOperationEventArgs>(StreamRefreshed);
            ScmEventMediator.DefaultInstance.WorkspaceRenamed += new EventHandler<WorkspaceOperationEventArgs>(WorkspaceRenamed);
            ScmEventMediator.DefaultInstance.StreamRenamed += new EventHandler<StreamOperationEventArgs>(StreamRenamed);
        }

        /// <summary>
        /// Removing a newly built delegate works because delegate removal matches on target and
        /// method. Null checks let this run before InitializeData, and removing a handler that was
        /// never added does nothing.
        /// </summary>
        private void RemoveSubscriptions()
        {
            if (editorData != null)
            {
                editorData.ComponentListSource.CollectionChanged -= new NotifyCollectionChangedEventHandler(ComponentListSource_CollectionChanged);
                editorData.FlowTargetListSource.CollectionChanged -= new NotifyCollectionChangedEventHandler(FlowTargetListSource_CollectionChanged);
            }

            if (controller != null)
            {
                controller.ComponentAddedInEditor -= new EventHandler<ComponentOperationEventArgs>(Components_Added);
            }
            ScmEventMediator.DefaultInstance.BaselinedComponentAddedInEditor -= new EventHandler<AddBaselinedComponentInEditorEventArgs>(BaselinedComponentAddedInEditor);
            ScmEventMediator.DefaultInstance.SnapshotAddedInEditor -= new EventHandler<AddSnapshotInEditorEventArgs>(SnapshotAddedInEditor);
            ScmEventMediator.DefaultInstance.WorkspaceComponentsAddedInEditor -= new EventHandler<AddWorkspaceComponentsInEditorEventArgs>(WorkspaceComponentsAddedInEditor);
            ScmEventMediator.DefaultInstance.ComponentDeleted -= new EventHandler<ComponentOperationEventArgs>(RefreshComponents);
            ScmEventMediator.DefaultInstance.ComponentAccessChanged -= new EventHandler<ChangeComponentAccessOperationEventArgs>(RefreshComponents);
            ScmEventMediator.DefaultInstance.ComponentOwnerChanged -= new EventHandler<ChangeComponentOwnerOperationEventArgs>(RefreshComponents);
            ScmEventMediator.DefaultInstance.ComponentCreated -= new EventHandler<ComponentOperationEventArgs>(RefreshComponents);
            ScmEventMediator.DefaultInstance.ComponentRenamed -= new EventHandler<ComponentOperationEventArgs>(RefreshComponents);
            ScmEventMediator.DefaultInstance.WorkspaceRefreshed -= new EventHandler<WorkspaceOperationEventArgs>(WorkspaceRefreshed);
            ScmEventMediator.DefaultInstance.StreamRefreshed -= new EventHandler<StreamOperationEventArgs>(StreamRefreshed);
            ScmEventMediator.DefaultInstance.WorkspaceRenamed -= new EventHandler<WorkspaceOperationEventArgs>(WorkspaceRenamed);
            ScmEventMediator.DefaultInstance.StreamRenamed -= new EventHandler<StreamOperationEventArgs>(StreamRenamed);
        }
        /// <summary>
        /// Entry point for the owner of the tab to detach every subscription added in
        /// SetupSubscriptions.
        /// </summary>
        internal void Cleanup()
        {
            RemoveSubscriptions();
        }
    }
}
