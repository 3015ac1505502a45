/*
 * Page two gathers the final options: whether to resolve the work items, a comment, and an
 * optional list of reviewers with an approval subject. Reviewers live in an observable collection
 * bound to the list box, with a parallel set of item ids that stops duplicates. Finish copies
 * these into the shared data and returns a Finish result. Back clears the work item choice so page
 * one starts fresh.
 */
namespace com.ibm.team.scm.workitem.wizards.deliverandresolve
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.usercontrols;
    using com.ibm.team.foundation.ui.wizards;
    using com.ibm.team.process.common;
    using com.ibm.team.process.ui.dialogs;
    using com.ibm.team.workitem.ui;
    using com.ibm.team.workitem.ui.utils;

    /// <summary>
    /// Interaction logic for DeliverAndResolveWizard_Page2.xaml
    /// </summary>
    public partial class DeliverAndResolveWizard_Page2 : RTCPage
    {
        private readonly System.Windows.DependencyObject parentControl;
        private DeliverAndResolveWizardData data;
        /// <summary>
        /// Bound to ListBox_Reviewers; every add or remove here must also update reviewersSet so
        /// the two stay in step.
        /// </summary>
        private WorkerThreadObservableCollection<Reviewer> reviewers;
        private HashSet<string> reviewersSet;

        private class Reviewer
        {
            public Reviewer(string itemId, string name)
            {
                this.ItemId = itemId;
                this.Name = name;
            }

            /// <summary>
            /// Static and rebuilt on each read, so every get creates a new BitmapImage from the
            /// same image URI.
            /// </summary>
            public static BitmapImage UserIcon
            {
                get
                {
                    System.Uri iconUri = WorkItemImagePool.GetImageUri("user_obj.gif", "Navigator/");
                    return new BitmapImage(iconUri);
                }
            }

            public string ItemId { get; set; }

            public string Name { get; set; }
        }

        public DeliverAndResolveWizard_Page2(System.Windows.DependencyObject parent, string title, WizardController wizardController)
            : base(title, wizardController)
        {
            this.InitializeComponent();
            this.parentControl = parent;
            this.data = this.Controller.WizardData as DeliverAndResolveWizardData;
            this.reviewers = new WorkerThreadObservableCollection<Reviewer>();
            this.reviewersSet = new HashSet<string>();
            ListBox_Reviewers.DataContext = this.reviewers;

            SetResourceStrings();
            ButtonPanel.SetNavigationHandler(this);
            Loaded += OnLoaded;
        }

        private void SetResourceStrings()
        {
            TopStackPanel.PanelName = ResourceUtil.DeliverAndResolveWizardPage2_PannelName;
            TopStackPanel.PanelSummary = ResourceUtil.DeliverAndResolveWizardPage2_PannelSummary;
            CheckBox_ResolveWorkItems.Content = ResourceUtil.DeliverAndResolveWizardPage2_CheckBox_ResolveWorkItems;
            TextBlock_AddComment.Text = ResourceUtil.DeliverAndResolveWizardPage2_TextBlock_AddComment;
            GroupBox_Review.Header = ResourceUtil.DeliverAndResolveWizardPage2_GroupBox_Review;
            TextBlock_ReviewMessage.Text = ResourceUtil.DeliverAndResolveWizardPage2_TextBlock_ReviewMessage;
            Button_AddReviewer.Content = ResourceUtil.DeliverAndResolveWizardPage2_Button_AddReviewer;
            Button_RemoveReviewer.Content = ResourceUtil.DeliverAndResolveWizardPage2_Button_RemoveReviewer;
            TextBlock_ReviewSubject.Text = ResourceUtil.DeliverAndResolveWizardPage2_TextBlock_ReviewSubject;
            TextBox_ReviewSubject.Text = ResourceUtil.DeliverAndResolveWizardPage2_TextBox_ReviewSubject;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // When the change sets already had work items this is the first page, so there is no
            // page one to return to.
            if (!this.data.ChangeSetWithNoWorkItem)
            {
                this.ButtonPanel.EnableBackButton = false;
            }
        }

        private void OnAddReviewer(object sender, RoutedEventArgs e)
        {
            var repository = com.ibm.team.repository.client.TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(this.data.RepositoryUrl);
            ContributorSelectionDialog contributorDialog = new ContributorSelectionDialog(this, repository, /*isMultiSelection=*/true, "Open Users", "Choose the users you wish to add as reviewers");
            contributorDialog.ShowDialog();
            // Only an explicit true adds users; false or null leaves the list unchanged.
            if (contributorDialog.DialogResult == true)
            {
                List<ContributorWorkingCopy> selectedContributors = contributorDialog.GetSelectedContributors();
                foreach (ContributorWorkingCopy workingCopy in selectedContributors)
                {
                    // Ids already listed are skipped: with u1 present and u1, u2 selected, only u2
                    // is added.
                    if (!this.reviewersSet.Contains(workingCopy.ItemId))
                    {
                        this.reviewers.Add(new Reviewer(workingCopy.ItemId, workingCopy.Name));
                        this.reviewersSet.Add(workingCopy.ItemId);
                    }
                }
            }
        }
        private void OnRemoveReviewer(object sender, RoutedEventArgs e)
        {
            if (this.ListBox_Reviewers.SelectedItems != null)
            {
                // Selected items are copied first because removing from the bound collection
                // changes SelectedItems, which would break enumerating it directly.
                List<Reviewer> itemsToRemove = new List<Reviewer>(this.ListBox_Reviewers.SelectedItems.Count);
                foreach (object selectedItem in this.ListBox_Reviewers.SelectedItems)
                {
                    itemsToRemove.Add(selectedItem as Reviewer);
                }

                for (int i = 0; i < itemsToRemove.Count; i++)
                {
                    this.reviewers.Remove(itemsToRemove[i]);
                    this.reviewersSet.Remove(itemsToRemove[i].ItemId);
                }
            }
        }

        public override void GoBack()
        {
            // Matches the controller's failure reset, so page one does not see the old work items,
            // project area or create flag.
            data.WorkItems = new List<com.ibm.team.workitem.ui.explorer.attributes.WorkItemSummary>();
            data.ProjectArea = null;
            data.CreateNewWorkItem = false;
            base.GoBack();
        }

        public override void Finish()
        {
            this.data.IsFinished = true;
            // IsChecked is a nullable bool, so only an explicit check counts; an indeterminate or
            // unset box means do not resolve.
            this.data.ShouldResolve = (CheckBox_ResolveWorkItems.IsChecked == true);
            this.data.WorkItemComment = TextBox_WorkItemComment.Text;
            // Reviewer ids and the subject are written only when there is at least one reviewer;
            // otherwise both keep their prior values, which stay null unless set earlier.
            if (this.reviewers != null && this.reviewers.Count > 0)
            {
                this.data.ReviewerItemIds = new string[this.reviewers.Count];
                int i = 0;
                foreach (Reviewer reviewer in this.reviewers)
                {
                    // Ids keep list order: reviewers A then B give { A, B }.
                    this.data.ReviewerItemIds[i++] = reviewer.ItemId;
                }
                this.data.ApprovalSubject = this.TextBox_ReviewSubject.Text;
            }
            this.Controller.OnReturn(this, new WizardReturnEventArgs(WizardResult.Finish, this.data));
        }
    }
}
