/*
 * Collects what a deliver-and-resolve or submit-for-review action needs: the target work items, an
 * optional comment, reviewers, an approval subject and a due date. The controller creates one
 * shared data object and assigns it to WizardData. Each page reads it back through
 * Controller.WizardData and writes the user's choices into it. When the change sets have no work
 * item, the flow starts on page 1 to pick or create work items, and CreateNextPage either moves to
 * page 2 or ends the wizard as Canceled. Page 2's Finish copies its controls into the data and
 * returns it as Finished.
 */
namespace com.ibm.team.scm.workitem.wizards {
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.converters;
    using com.ibm.team.foundation.ui.operationrunner;
    using com.ibm.team.foundation.ui.usercontrols;
    using com.ibm.team.foundation.ui.wizards;
    using com.ibm.team.foundation.ui.wpf;
    using com.ibm.team.process.common;
    using com.ibm.team.process.common.constants;
    using com.ibm.team.process.ui;
    using com.ibm.team.process.ui.dialogs;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.common;
    using com.ibm.team.repository.common.json;
    using com.ibm.team.repository.common.transport;
    using com.ibm.team.repository.service;
    using com.ibm.team.rtc.common.component;
    using com.ibm.team.RTC.NET.diagnostic;
    using com.ibm.team.scm.workitem.resources;
    using com.ibm.team.scm.workitem.util;
    using com.ibm.team.workitem.query.rest.dto;
    using com.ibm.team.workitem.ui;
    using com.ibm.team.workitem.ui.dialogs.lightweightworkitemcreator;
    using com.ibm.team.workitem.ui.dialogs.workitemselection;
    using com.ibm.team.workitem.ui.explorer.attributes;
    using com.ibm.team.workitem.ui.utils;
    using com.ibm.team.workitem.ui.wizards.newworkitem;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    
    
    public class DeliverResolveOrSubmitReviewWizardController : WizardController {
        
        /// <summary>
        /// Single state object shared with both pages; the controller and the pages all mutate this
        /// same instance.
        /// </summary>
        private DeliverResolveOrSubmitReviewWizardData data;
        
        /// <summary>
        /// forDeliver chooses between the deliver-and-resolve and the submit-for-review texts,
        /// checkbox default and Finish rules on page 2.
        /// </summary>
        public DeliverResolveOrSubmitReviewWizardController(bool forDeliver, DependencyObject control, string title, string repositoryUrl, string targetWorkspaceItemId, string[] changeSetItemIds, bool changeSetWithNoWorkItem) : 
                base(control, title) {
            this.data = new DeliverResolveOrSubmitReviewWizardData(forDeliver, repositoryUrl, targetWorkspaceItemId, changeSetItemIds, changeSetWithNoWorkItem);
            // Pages obtain the data by casting Controller.WizardData, so this assignment must
            // happen before any page is constructed.
            this.WizardData = this.data;
        }
        
        /// <summary>
        /// Page 1 is only needed to attach work items; it is built with multiSelection true so
        /// several work items can be chosen.
        /// </summary>
        public override Page CreateFirstPage() {
            if (this.data.ChangeSetWithNoWorkItem) {
                return new DeliverResolveOrSubmitReviewWizard_Page1(base.Parent, base.DialogTitle, this, true);
            }
            return new DeliverResolveOrSubmitReviewWizard_Page2(base.Parent, base.DialogTitle, this);
        }
        
        /// <summary>
        /// Ignores currentPage and decides only from the data. For example, if CreateNewWorkItem is
        /// true and the user cancels the first dialog, the helper returns null, WorkItems stays
        /// empty, and the wizard returns Canceled with a null page.
        /// </summary>
        public override Page CreateNextPage(Page currentPage) {
            if (this.data.CreateNewWorkItem) {
                try {
                    // Replaces any earlier page 1 selection, so only the newly created item is
                    // carried forward.
                    this.data.WorkItems = new List<WorkItemSummary>();
                    WorkItemSummary workItemSummary = this.CreateNewWorkItem();
                    if (workItemSummary != null) {
                        this.data.WorkItems.Add(workItemSummary);
                    }
                }
                catch (Exception e) {
                    ExceptionHandler.HandleException(base.Parent, base.DialogTitle, WorkItemUIResourceUtil.ERROR_WorkItemCreationFailed, e);
                    this.data.WorkItems = new List<WorkItemSummary>();
                    this.data.ProjectArea = null;
                    this.data.CreateNewWorkItem = false;
                    return new DeliverResolveOrSubmitReviewWizard_Page1(base.Parent, base.DialogTitle, this, true);
                }
            }
            // WorkItems is set either just above or by page 1's selection handlers before the user
            // moves on.
            if (this.data.WorkItems.Count > 0) {
                WorkItemSelector.AddToHistory(this.data.WorkItems);
                return new DeliverResolveOrSubmitReviewWizard_Page2(base.Parent, base.DialogTitle, this);
            }

            // No work item was chosen or created, so the wizard ends as Canceled; returning null
            // means there is no next page.
            this.OnReturn(this, new WizardReturnEventArgs(WizardResult.Canceled, this.data));
            return null;
        }
        
        /// <summary>
        /// Creates the work item in two modal steps. The new-work-item wizard picks the project
        /// area and type, then the lightweight dialog creates the item. Returns null if either
        /// dialog is not confirmed. As a side effect, it overwrites data.ProjectArea with the
        /// chosen area.
        /// </summary>
        private WorkItemSummary CreateNewWorkItem() {
            ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(this.data.RepositoryUrl);
            NewWorkItemWizardMain workItemCreator = new NewWorkItemWizardMain(base.Parent, repository);
            WorkItemType workItemType = null;
            WPFUtil.ShowModalDialog(workItemCreator);
            // DialogResult is a nullable bool, so only an explicit true counts. Both false and
            // null, for example a closed window, lead to the null return.
            if ((workItemCreator.DialogResult.GetValueOrDefault() == true) 
                        && workItemCreator.DialogResult.HasValue) {
                this.data.ProjectArea = workItemCreator.ProjectArea;
                workItemType = workItemCreator.Type;
            }
            else {
                return null;
            }
            LightweightWorkItemCreationContext context = new LightweightWorkItemCreationContext(this.data.ProjectArea);
            // This exception is caught by CreateNextPage, which shows the error and returns to
            // page 1.
            if (!context.IsProjectAreaSet) {
                throw new System.Exception(WorkItemUIResourceUtil.LighweightWorkItemCreator_CONTEXT_PROJECTAREA_NULL);
            }
            // The chosen type's identifier and display name are passed as a non-archived DTO,
            // which the creation dialog uses as the work item type.
            context.WorkItemType = new UIItemDTO {
                Id = workItemType.Identifier,
                Label = workItemType.DisplayName,
                IsArchived = false
            };
            LightweightWorkItemCreationDialog dialog = new LightweightWorkItemCreationDialog(base.Parent, context);
            WPFUtil.ShowModalDialogOverridableByChildren(dialog);
            if ((dialog.DialogResult.GetValueOrDefault() == true) 
                        && dialog.DialogResult.HasValue) {
                // Returns the item the dialog reports as created; the caller adds it to WorkItems.
                return dialog.CreatedWorkItem;
            }
            return null;
        }
    }
    
    /// <summary>
    /// The constructor sets the first five properties, which stay read-only afterwards. The pages
    /// fill the rest as the user moves through the wizard.
    /// </summary>
    public class DeliverResolveOrSubmitReviewWizardData {
        
        public bool ForDeliver {
            get;
            private set;
        }
        
        public string RepositoryUrl {
            get;
            private set;
        }
        
        public string TargetWorkspaceItemId {
            get;
            private set;
        }
        
        public string[] ChangeSetItemIds {
            get;
            private set;
        }
        
        public bool ChangeSetWithNoWorkItem {
            get;
            private set;
        }
        
        public string WorkItemComment {
            get;
            set;
        }
        
        /// <summary>
        /// Defaults to true for deliver (resolve work items) and false for review (suspend change
        /// sets). Page 2 uses it to set its checkbox and overwrites it in Finish.
        /// </summary>
        public bool ShouldResolveDeliveredOrSuspendReviewed {
            get;
            set;
        }
        
        /// <summary>
        /// Set only by Finish when at least one reviewer was added. Otherwise it stays unset, as do
        /// ApprovalSubject, IsDueDateSet and DueDate.
        /// </summary>
        public string[] ReviewerItemIds {
            get;
            set;
        }
        
        public string ApprovalSubject {
            get;
            set;
        }
        
        public bool IsDueDateSet {
            get;
            set;
        }
        
        /// <summary>
        /// Milliseconds since 1970-01-01 for noon local time on the picked day, converted to UTC.
        /// Only meaningful when IsDueDateSet is true.
        /// </summary>
        public long DueDate {
            get;
            set;
        }
        
        public DeliverResolveOrSubmitReviewWizardData(bool forDeliver, string repositoryUrl, string targetWorkspaceItemId, string[] changeSetItemIds, bool changeSetWithNoWorkItem) {
            this.ForDeliver = forDeliver;
            this.RepositoryUrl = repositoryUrl;
            this.TargetWorkspaceItemId = targetWorkspaceItemId;
            this.ChangeSetItemIds = changeSetItemIds;
            this.ChangeSetWithNoWorkItem = changeSetWithNoWorkItem;
            if (forDeliver) {
                this.ShouldResolveDeliveredOrSuspendReviewed = true;
            }
            else {
                this.ShouldResolveDeliveredOrSuspendReviewed = false;
            }
        }
        
        /// <summary>
        /// Null until page 1's selection handlers or the controller assign a list.
        /// </summary>
        public System.Collections.Generic.List<WorkItemSummary> WorkItems {
            get;
            set;
        }
        
        public ProjectAreaWorkingCopy ProjectArea {
            get;
            set;
        }
        
        public bool CreateNewWorkItem {
            get;
            set;
        }
        
        /// <summary>
        /// Set to true only by page 2's Finish.
        /// </summary>
        public bool IsFinished {
            get;
            set;
        }
    }
    
    public partial class DeliverResolveOrSubmitReviewWizard_Page1 : RTCPage {
        
        private readonly DependencyObject parentControl;
        
        private DeliverResolveOrSubmitReviewWizardData data;

        /// <summary>
        /// Reads through to the selection control, so it reflects whatever OnLoaded set there and
        /// may be null.
        /// </summary>
        private ProjectAreaWorkingCopy projectArea {
            get {
                return this.workItemSelectionUserControl.ProjectArea;
            }
        }

        public DeliverResolveOrSubmitReviewWizard_Page1(DependencyObject parent, string title, WizardController wizardController, bool multiSelection) : 
                base(title, wizardController) {
            this.InitializeComponent();
            this.parentControl = parent;
            this.data = this.Controller.WizardData as DeliverResolveOrSubmitReviewWizardData;
            this.workItemSelectionUserControl.parentObject = parent;
            this.workItemSelectionUserControl.multipleSelection = multiSelection;
            this.SetResourceStrings();
            this.ButtonPanel.SetNavigationHandler(this);
            this.Loaded += new System.Windows.RoutedEventHandler(this.OnLoaded);
            this.workItemSelectionUserControl.OnSearchCompleted += new System.EventHandler<System.EventArgs>(this.SelectionControl_OnSearchCompleted);
            this.workItemSelectionUserControl.OnWorkItemsSelected += new System.EventHandler<System.EventArgs>(this.SelectionControl_OnWorkItemsSelected);
            this.workItemSelectionUserControl.OnWorkItemsDeselected += new System.EventHandler<System.EventArgs>(this.SelectionControl_OnWorkItemsDeselected);
            this.workItemSelectionUserControl.OnWorkItemDoubleClicked += new System.EventHandler<System.EventArgs>(this.SelectionControl_OnWorkItemDoubleClicked);
        }
        
        private void SetResourceStrings() {
            this.TopStackPanel.PanelName = WorkItemUIResourceUtil.DeliverAndResolveWizardPage1_PannelName;
            this.TopStackPanel.PanelSummary = WorkItemUIResourceUtil.DeliverAndResolveWizardPage1_PannelSummary;
            this.RadioButton_CreateNew.Content = (" " + WorkItemUIResourceUtil.DeliverAndResolveWizardPage1_RadioButton_CreateNew);
            this.RadioButton_SelectExisting.Content = (" " + WorkItemUIResourceUtil.DeliverAndResolveWizardPage1_RadioButton_SelectExisting);
        }

        /// <summary>
        /// Looks up the project area that owns the target workspace. If one is found, the selection
        /// control is limited to that area; otherwise it is limited to the repository. If the
        /// control then has no project area, the user is told and the wizard is closed.
        /// </summary>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            IProgressViewer progressViewer = new ProgressMonitorDialog(this, base.Title);
            OperationRunner<object, object> runner = new OperationRunner<object, object>(progressViewer);
            // projArea is read right after Run returns, which relies on this blocking mode so that
            // the lookup has already finished.
            runner.IsBlocking = true;
            ProjectAreaWorkingCopy projArea = null;
            runner.Run((object input, IProgressMonitor monitor) => {
                projArea = ScmWorkItemUtil.GetOwnerProjectArea(this.data.RepositoryUrl, this.data.TargetWorkspaceItemId, monitor);
                return null;
            }, null, (object input, object output, bool isCancelled, Exception error) => {
                // Cancellation and errors both leave projArea null, which leads to the repository
                // fallback below.
                if (isCancelled) {
                    // do nothing
                    return;
                }
                if (error != null) {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Could not retrieve project area details.");
                }
                return;
            });
            if (projArea != null) {
                this.workItemSelectionUserControl.SetProjectArea(projArea);
            } else {
                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(this.data.RepositoryUrl);
                this.workItemSelectionUserControl.RestrictToRepository(repository);
            }
            if (this.projectArea == null) {
                MessageDialog.Info(this, base.Title, WorkItemUIResourceUtil.SetupWorkItemViewPage_NOT_CONNECTED_TO_PROJECT_AREA);
                // Passes null instead of WizardReturnEventArgs, so no result data is returned for
                // this exit.
                base.Controller.OnReturn(this, null);
                return;
            }
            // Stored so later steps have a project area even when the user picks existing items.
            this.data.ProjectArea = this.projectArea;
        }

        private void SelectionControl_OnSearchCompleted(object sender, System.EventArgs e) {
            this.foundDescription.Text = this.workItemSelectionUserControl.GetSearchResultDescription();
        }

        /// <summary>
        /// Copies the control's current selection into the data each time, and enables Next now
        /// that there is a selection.
        /// </summary>
        private void SelectionControl_OnWorkItemsSelected(object sender, System.EventArgs e) {
            this.data.WorkItems = this.workItemSelectionUserControl.GetWorkItems();
            this.ButtonPanel.EnableNextButton = true;
        }

        /// <summary>
        /// Only disables Next; data.WorkItems keeps the last copied selection.
        /// </summary>
        private void SelectionControl_OnWorkItemsDeselected(object sender, System.EventArgs e) {
            this.ButtonPanel.EnableNextButton = false;
        }

        /// <summary>
        /// Copies the selection and advances at once, as if Next had been pressed.
        /// </summary>
        private void SelectionControl_OnWorkItemDoubleClicked(object sender, System.EventArgs e) {
            this.data.WorkItems = this.workItemSelectionUserControl.GetWorkItems();
                this.GoNext();
        }
        
        /// <summary>
        /// Choosing "create new" disables the picker and enables Next, since no selection is
        /// needed. Choosing "select existing" disables Next until a selection event enables it
        /// again. Neither branch clears data.WorkItems.
        /// </summary>
        private void OptionSelected(object sender, System.Windows.RoutedEventArgs e) {
            if ((this.RadioButton_CreateNew.IsChecked == true)) {
                this.WorkItemPicker.IsEnabled = false;
                this.data.CreateNewWorkItem = true;
                this.ButtonPanel.EnableNextButton = true;
            }
            else {
                if ((this.RadioButton_SelectExisting.IsChecked == true)) {
                    this.WorkItemPicker.IsEnabled = true;
                    this.data.CreateNewWorkItem = false;
                    this.ButtonPanel.EnableNextButton = false;
                }
            }
        }
    }
    
    public partial class DeliverResolveOrSubmitReviewWizard_Page2 : RTCPage {
        
        /// <summary>
        /// Epoch base used by GetDueDate.
        /// </summary>
        private readonly DateTime date1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        
        private readonly DependencyObject parentControl;
        
        private DeliverResolveOrSubmitReviewWizardData data;
        
        /// <summary>
        /// Bound to the reviewers list box; reviewersSet mirrors the ItemIds to block duplicates,
        /// so both must be updated together.
        /// </summary>
        private WorkerThreadObservableCollection<Reviewer> reviewers;
        
        private HashSet<string> reviewersSet;
        
        public DeliverResolveOrSubmitReviewWizard_Page2(DependencyObject parent, string title, WizardController wizardController) : 
                base(title, wizardController) {
            this.InitializeComponent();
            this.parentControl = parent;
            this.data = this.Controller.WizardData as DeliverResolveOrSubmitReviewWizardData;
            this.reviewers = new WorkerThreadObservableCollection<Reviewer>();
            this.reviewersSet = new HashSet<string>();
            this.ListBox_Reviewers.DataContext = this.reviewers;
            this.dueDatePicker.DropDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.SetResourceStrings();
            // IsChecked takes the data's default here; Finish reads the checkbox back into the
            // data.
            this.CheckBox_ResolveOrSuspend.IsChecked = this.data.ShouldResolveDeliveredOrSuspendReviewed;
            this.ButtonPanel.SetNavigationHandler(this);
            this.Loaded += new System.Windows.RoutedEventHandler(this.OnLoaded);
        }
        
        private void SetResourceStrings() {
            if (this.data.ForDeliver) {
                this.TopStackPanel.PanelName = WorkItemUIResourceUtil.DeliverAndResolveWizardPage2_PannelName;
                this.TopStackPanel.PanelSummary = WorkItemUIResourceUtil.DeliverAndResolveWizardPage2_PannelSummary;
                this.CheckBox_ResolveOrSuspend.Content = WorkItemUIResourceUtil.DeliverAndResolveWizardPage2_CheckBox_ResolveWorkItems;
                this.TextBox_ReviewSubject.Text = WorkItemUIResourceUtil.DeliverAndResolveWizardPage2_TextBox_ReviewSubject;
            }
            else {
                this.TopStackPanel.PanelName = WorkItemUIResourceUtil.SubmitForReviewWizardPage2_PannelName;
                this.TopStackPanel.PanelSummary = WorkItemUIResourceUtil.SubmitForReviewWizardPage2_PannelSummary;
                this.CheckBox_ResolveOrSuspend.Content = WorkItemUIResourceUtil.SubmitForReviewWizardPage2_CheckBox_SuspendChangeSets;
                this.TextBox_ReviewSubject.Text = WorkItemUIResourceUtil.SubmitForReviewWizardPage2_TextBox_ReviewSubject;
            }
            this.TextBlock_AddComment.Text = WorkItemUIResourceUtil.DeliverAndResolveWizardPage2_TextBlock_AddComment;
            this.GroupBox_Review.Header = WorkItemUIResourceUtil.DeliverAndResolveWizardPage2_GroupBox_Review;
            this.TextBlock_ReviewMessage.Text = WorkItemUIResourceUtil.DeliverAndResolveWizardPage2_TextBlock_ReviewMessage;
            this.Button_AddReviewer.Content = WorkItemUIResourceUtil.DeliverAndResolveWizardPage2_Button_AddReviewer;
            this.Button_RemoveReviewer.Content = WorkItemUIResourceUtil.DeliverAndResolveWizardPage2_Button_RemoveReviewer;
            this.TextBlock_ReviewSubject.Text = WorkItemUIResourceUtil.DeliverAndResolveWizardPage2_TextBlock_ReviewSubject;
        }
        
        /// <summary>
        /// Back is disabled when the wizard started on this page, because there is no page 1 to
        /// return to. In review mode, Finish stays disabled until a reviewer exists. The due date
        /// is only editable while there are reviewers.
        /// </summary>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            if (!data.ChangeSetWithNoWorkItem) {
                ButtonPanel.EnableBackButton = false;
            }
            if (!data.ForDeliver) {
                ButtonPanel.EnableFinishButton = false;
            }
            dueDatePicker.Enabled = reviewers.Count > 0;
        }

        /// <summary>
        /// Adds the selected contributors that are not yet listed, matched by ItemId. For example,
        /// with A listed, selecting A and B adds only B. Afterwards it refreshes the due-date and
        /// Finish states.
        /// </summary>
        private void OnAddReviewer(object sender, RoutedEventArgs e) {
            ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(this.data.RepositoryUrl);
            ContributorSelectionDialog contributorSelectionDialog = new ContributorSelectionDialog(this, repository, true, ScmWorkItemLibraryResources.OpenUsers, ScmWorkItemLibraryResources.ChooseUsersAsReviewers);
            WPFUtil.ShowModalDialog(contributorSelectionDialog);
            if ((contributorSelectionDialog.DialogResult.GetValueOrDefault() == true) 
                        && contributorSelectionDialog.DialogResult.HasValue) {
                List<ContributorWorkingCopy> contributors = contributorSelectionDialog.GetSelectedContributors();
                foreach(ContributorWorkingCopy c in contributors) {
                    if (!this.reviewersSet.Contains(c.ItemId)) {
                        this.reviewers.Add(new Reviewer(c.ItemId, c.Name));
                        this.reviewersSet.Add(c.ItemId);
                    }
                }
            }

            dueDatePicker.Enabled = reviewers.Count > 0;
            if (!data.ForDeliver) {
                ButtonPanel.EnableFinishButton = reviewers.Count > 0;
            }
        }

        private void OnRemoveReviewer(object sender, RoutedEventArgs e) {
            if (ListBox_Reviewers.SelectedItems != null) {
               // Selected items are copied first, because removing them from the bound collection
               // also changes SelectedItems while it would be enumerated.
               List<Reviewer> reviewersToRemove = new List<Reviewer>(ListBox_Reviewers.SelectedItems.Count);

                foreach(object o in ListBox_Reviewers.SelectedItems) {
                    reviewersToRemove.Add(o as Reviewer);
                }
                for (int i = 0; i < reviewersToRemove.Count; i++) {
                    reviewers.Remove(reviewersToRemove[i]);
                    reviewersSet.Remove(reviewersToRemove[i].ItemId);
                }
            }

            // Removing the last reviewer disables the due date again, and in review mode also
            // Finish.
            dueDatePicker.Enabled = reviewers.Count > 0;
            if (!data.ForDeliver) {
                ButtonPanel.EnableFinishButton = reviewers.Count > 0;
            }
        }

        /// <summary>
        /// Resets the data in the same way as the controller's creation-failure path, so page 1
        /// starts over with no selection or project area.
        /// </summary>
        public override void GoBack() {
            this.data.WorkItems = new System.Collections.Generic.List<WorkItemSummary>();
            this.data.ProjectArea = null;
            this.data.CreateNewWorkItem = false;
            base.GoBack();
        }

        /// <summary>
        /// Copies the checkbox and comment in every case. The reviewer ids, subject and due date
        /// are copied only when at least one reviewer exists. Then the wizard returns as Finished
        /// with the data.
        /// </summary>
        public override void Finish() {
            this.data.IsFinished = true;
            // IsChecked is nullable; an indeterminate (null) state counts as false.
            this.data.ShouldResolveDeliveredOrSuspendReviewed = this.CheckBox_ResolveOrSuspend.IsChecked.GetValueOrDefault() && this.CheckBox_ResolveOrSuspend.IsChecked.HasValue;
            this.data.WorkItemComment = this.TextBox_WorkItemComment.Text;
            if (this.reviewers != null && this.reviewers.Count > 0) {
                this.data.ReviewerItemIds = new string[reviewers.Count];
                int i = 0;
                foreach (Reviewer r in reviewers) {
                    this.data.ReviewerItemIds[i++] = r.ItemId;
                }
                this.data.ApprovalSubject = TextBox_ReviewSubject.Text;
                if (this.dueDatePicker.Checked) {
                    this.data.IsDueDateSet = true;
                    this.data.DueDate = GetDueDate();
                } else {
                    this.data.IsDueDateSet = false;
                }
            }
            this.Controller.OnReturn(this, new WizardReturnEventArgs(WizardResult.Finished, this.data));
        }

        /// <summary>
        /// Drops the time of day, sets 12:00 local time, converts to UTC and counts milliseconds
        /// from the epoch. For example, in a UTC+2 zone, noon local becomes 10:00 UTC on the same
        /// day. Using noon keeps the UTC date equal to the local date for offsets up to twelve
        /// hours.
        /// </summary>
        private long GetDueDate() {
            System.DateTime t1 = dueDatePicker.Value;
            System.DateTime t2 = t1.Date;
            System.DateTime t3 = new System.DateTime(t2.Year, t2.Month, t2.Day, 12, 0, 0).ToUniversalTime();
            long l = (long) (t3.Subtract(this.date1970).TotalMilliseconds);
            return l;
        }
        
        /// <summary>
        /// List-box item holding a reviewer's item id and display name.
        /// </summary>
        private class Reviewer {
            
            public Reviewer(string itemId, string name) {
                this.ItemId = itemId;
                this.Name = name;
            }

            /// <summary>
            /// Builds a new BitmapImage from the pooled user icon on every read.
            /// </summary>
            public static BitmapImage UserIcon { 
                get {
                    System.Uri iconUri = WorkItemImagePool.GetImageUri("user_obj.gif", "Navigator/");
                    return new BitmapImage(iconUri);
                }
            }
            
            public string ItemId {
                get;
                set;
            }

            public string Name {
                get;
                set;
            }
        }
    }
}
