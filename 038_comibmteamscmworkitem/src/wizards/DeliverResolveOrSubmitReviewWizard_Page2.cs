/*
 * Second page of the wizard. It shows a mode-dependent check box, a work-item comment box, and a
 * reviewer list with a subject and an optional due date. Reviewers are kept in an observable
 * collection bound to the list box, alongside a set of item ids that blocks duplicates, and the
 * two are updated together. In review mode, Finish is enabled only while at least one reviewer is
 * listed; in deliver mode, reviewers are optional. Finish copies the choices into the shared data
 * and returns it to the controller.
 */
namespace com.ibm.team.scm.workitem.wizards
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    using com.ibm.team.foundation.ui.usercontrols;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.wizards;
    using com.ibm.team.foundation.ui.wpf;
    using com.ibm.team.process.ui.dialogs;
    using com.ibm.team.process.common;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.common;
    using com.ibm.team.workitem.ui;
    using com.ibm.team.workitem.ui.utils;

    using System.Windows.Media.Imaging;

    public partial class DeliverResolveOrSubmitReviewWizard_Page2 : RTCPage
    {
        class Reviewer
        {
            public Reviewer(string itemId, string name)
            {
                ItemId = itemId;
                Name = name;
            }

            public string ItemId { get; set; }
            public string Name { get; set; }

            /// <summary>
            /// Each read creates a new BitmapImage.
            /// </summary>
            public static BitmapImage UserIcon
            {
                get
                {
                    Uri iconUri = com.ibm.team.workitem.ui.WorkItemImagePool.GetImageUri("user_obj.gif", "Navigator/");
                    return new BitmapImage(iconUri);
                }
            }
        }

        private readonly DependencyObject parentControl;
        
        private DeliverResolveOrSubmitReviewWizardData data;

        private WorkerThreadObservableCollection<Reviewer> reviewers;
        private HashSet<String> reviewersSet;

        public DeliverResolveOrSubmitReviewWizard_Page2(DependencyObject parent, string title, WizardController wizardController)
            : base(title, wizardController)
        {
            InitializeComponent();

            this.parentControl = parent;
            // WizardData must be a DeliverResolveOrSubmitReviewWizardData. Otherwise data is null,
            // and SetResourceStrings throws a NullReferenceException.
            this.data = this.Controller.WizardData as DeliverResolveOrSubmitReviewWizardData;
            
            this.reviewers = new WorkerThreadObservableCollection<Reviewer>();
            this.reviewersSet = new HashSet<string>();
            
            // Binding to the collection makes additions and removals show up in the list box.
            this.ListBox_Reviewers.DataContext = this.reviewers;

            // Must run after data is assigned, because it reads ForDeliver.
            SetResourceStrings();
            this.CheckBox_ResolveOrSuspend.IsChecked = this.data.ShouldResolveDeliveredOrSuspendReviewed;
            
            this.ButtonPanel.SetNavigationHandler(this);
            this.Loaded += new RoutedEventHandler(this.OnLoaded);
        }

        private void SetResourceStrings()
        {
            if (data.ForDeliver)
            {
                this.TopStackPanel.PanelName = ResourceUtil.DeliverAndResolveWizardPage2_PannelName;
                this.TopStackPanel.PanelSummary = ResourceUtil.DeliverAndResolveWizardPage2_PannelSummary;
                this.CheckBox_ResolveOrSuspend.Content = ResourceUtil.DeliverAndResolveWizardPage2_CheckBox_ResolveWorkItems;
                // The subject box is prefilled with a default text for the mode. Finish reads
                // whatever the user leaves in it.
                this.TextBox_ReviewSubject.Text = ResourceUtil.DeliverAndResolveWizardPage2_TextBox_ReviewSubject;
            }
            else
            {
                this.TopStackPanel.PanelName = ResourceUtil.SubmitForReviewWizardPage2_PannelName;
                this.TopStackPanel.PanelSummary = ResourceUtil.SubmitForReviewWizardPage2_PannelSummary;
                this.CheckBox_ResolveOrSuspend.Content = ResourceUtil.SubmitForReviewWizardPage2_CheckBox_SuspendChangeSets;
                this.TextBox_ReviewSubject.Text = ResourceUtil.SubmitForReviewWizardPage2_TextBox_ReviewSubject;
            }
            this.TextBlock_AddComment.Text = ResourceUtil.DeliverAndResolveWizardPage2_TextBlock_AddComment;
            this.GroupBox_Review.Header = ResourceUtil.DeliverAndResolveWizardPage2_GroupBox_Review;
            this.TextBlock_ReviewMessage.Text = ResourceUtil.DeliverAndResolveWizardPage2_TextBlock_ReviewMessage;
            this.Button_AddReviewer.Content = ResourceUtil.DeliverAndResolveWizardPage2_Button_AddReviewer;
            this.Button_RemoveReviewer.Content = ResourceUtil.DeliverAndResolveWizardPage2_Button_RemoveReviewer;

            this.TextBlock_ReviewSubject.Text = ResourceUtil.DeliverAndResolveWizardPage2_TextBlock_ReviewSubject;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Back is disabled when ChangeSetWithNoWorkItem is false.
            if (!this.data.ChangeSetWithNoWorkItem)
            {
                this.ButtonPanel.EnableBackButton = false;
            }

            if (!this.data.ForDeliver)
            {
                // In review mode, Finish starts disabled and is enabled by the add and remove
                // handlers once a reviewer is listed.
                this.ButtonPanel.EnableFinishButton = false;
            }
        }

        private void OnAddReviewer(Object sender, RoutedEventArgs e)
        {
            ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(this.data.RepositoryUrl);
            ContributorSelectionDialog selectionDialog = new ContributorSelectionDialog(this, repo, true, "Open Users", "Choose the users you wish to add as reviewers");

            WPFUtil.ShowModalDialog(selectionDialog);
            
            // A null or false dialog result leaves the list unchanged.
            if (selectionDialog.DialogResult ?? false)
            {
                List<ContributorWorkingCopy> handles = selectionDialog.GetSelectedContributors();
                foreach (ContributorWorkingCopy handle1 in handles)
                {
                    // Duplicates are detected by ItemId, so choosing a user who is already listed
                    // adds nothing.
                    if (!this.reviewersSet.Contains(handle1.ItemId))
                    {
                        this.reviewers.Add(new Reviewer(handle1.ItemId, handle1.Name));
                        this.reviewersSet.Add(handle1.ItemId);
                    }
                }
            }

            // The Finish state is recomputed even when the dialog was cancelled.
            if (!this.data.ForDeliver)
            {
                this.ButtonPanel.EnableFinishButton = this.reviewers.Count > 0;
            }
        }

        private void OnRemoveReviewer(Object sender, RoutedEventArgs e)
        {
            if (this.ListBox_Reviewers.SelectedItems != null)
            {
                // The selection is copied first, because removing items from the bound collection
                // changes SelectedItems and would alter it mid-enumeration.
                List<Reviewer> removedItems = new List<Reviewer>(this.ListBox_Reviewers.SelectedItems.Count);
                foreach (object selectedHandle in this.ListBox_Reviewers.SelectedItems)
                {
                    removedItems.Add(selectedHandle as Reviewer);
                }
                for (int i = 0; i < removedItems.Count; i++)
                {
                    this.reviewers.Remove(removedItems[i]);
                    // The id is dropped from the set as well, so the same user can be added again
                    // later.
                    this.reviewersSet.Remove(removedItems[i].ItemId);
                }
            }
            
            if (!this.data.ForDeliver)
            {
                this.ButtonPanel.EnableFinishButton = this.reviewers.Count > 0;
            }
        }

        public override void GoBack()
        {
            // Clears the work-item choice, project area and new-work-item flag before returning to
            // the earlier page.
            this.data.WorkItems = new List<com.ibm.team.workitem.ui.explorer.attributes.WorkItemSummary>();
            this.data.ProjectArea = null;
            this.data.CreateNewWorkItem = false;
            base.GoBack();
        }

        public override void Finish()
        {
            this.data.IsFinished = true;
            // An indeterminate check box counts as unchecked.
            this.data.ShouldResolveDeliveredOrSuspendReviewed = this.CheckBox_ResolveOrSuspend.IsChecked ?? false;
            this.data.WorkItemComment = this.TextBox_WorkItemComment.Text;
            
            // With no reviewers, ReviewerItemIds, ApprovalSubject, IsDueDateSet and DueDate keep
            // whatever values they held before.
            if (this.reviewers != null && this.reviewers.Count > 0)
            {
                // Ids are copied in the list's display order.
                this.data.ReviewerItemIds = new string[this.reviewers.Count];
                int reviewerIndex = 0;
                
                foreach (Reviewer reviewer in this.reviewers)
                {
                    this.data.ReviewerItemIds[reviewerIndex++] = reviewer.ItemId;
                }
                
                this.data.ApprovalSubject = this.TextBox_ReviewSubject.Text;
                // The picker's own check box says whether the approval has a due date.
                this.data.IsDueDateSet = this.dueDatePicker.Checked;
                if (this.dueDatePicker.Checked)
                {
                    // DueDate is written only when the date is checked; otherwise it keeps its
                    // previous value, 0 by default.
                    this.data.DueDate = GetDueDate();
                }
            }

            this.Controller.OnReturn(this, new WizardReturnEventArgs(WizardResult.Finished, this.data));
        }

        /// <summary>
        /// The chosen day at local noon, in milliseconds since 1970-01-01 UTC, so that the instant
        /// falls on the same calendar day for offsets up to twelve hours.
        /// </summary>
        private long GetDueDate()
        {
            DateTime day = this.dueDatePicker.Value.Date;
            // The DateTime built here has Unspecified kind, which ToUniversalTime treats as local
            // time. For example, noon at UTC+2 becomes 10:00 UTC on the same day.
            DateTime noon = new DateTime(day.Year, day.Month, day.Day, 12, 0, 0).ToUniversalTime();
            // The cast to long drops any fractional milliseconds.
            return (long)noon.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }
    }
}
