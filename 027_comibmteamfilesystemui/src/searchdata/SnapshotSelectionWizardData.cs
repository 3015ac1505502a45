/*
 * Holds the state of a two-page wizard for picking a snapshot and contains the controller that
 * builds its pages. The controller stores one SnapshotSelectionWizardData in WizardData, and both
 * pages read and write that shared object. Page 1 gets a workspace/stream picker context for the
 * repository at RepositoryURL and records SelectedWorkspace. Page 2 gets a fresh snapshot
 * collection and records SelectedSnapshot. When the wizard returns, IsFinished is true only for an
 * OK result that has a snapshot.
 */
using System;
using System.Collections.ObjectModel;
using System.CodeDom;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.repository.client;
using System.Windows.Controls;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
using System.Windows;
using com.ibm.team.scm.common;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.searchui;

namespace com.ibm.team.filesystem.ui.searchdata
{
    public class SnapshotSelectionWizardData
    {
        /// <summary>
        /// Stays null when the object is built from a repository URL alone, so SourceWorkspace can
        /// return null.
        /// </summary>
        private readonly WorkspaceSyncDTO workspaceSyncDTO;
        
        public string RepositoryURL
        {
            get;
            private set; 
        }

        public SnapshotSelectionWizardData(WorkspaceSyncDTO workspaceSyncDTO)
        {
            this.workspaceSyncDTO = workspaceSyncDTO;
            // This constructor dereferences its argument, so a null DTO throws here.
            this.RepositoryURL = workspaceSyncDTO.RepositoryUrl;
        }

        public SnapshotSelectionWizardData(String repositoryURL)
        {
            this.RepositoryURL = repositoryURL;
        }

        public WorkspaceSyncDTO SourceWorkspace
        {
            get
            {
                return this.workspaceSyncDTO;
            }
        }

        // Page 1
        public WorkspaceStreamPickerDataContext WorkspaceStreamPickerData
        {
            get;
            set;
        }

        /// <summary>
        /// Set on page 1; page 2 reads its ItemId when fetching snapshots.
        /// </summary>
        public BasicWorkspaceDetails SelectedWorkspace
        {
            get;
            set;
        }

        // Page 2
        public ObservableCollection<SnapshotListDialogData> SnapshotListForSelectedWorkspace
        {
            get;
            set;
        }

        public SnapshotListDialogData SelectedSnapshot
        {
            get;
            set;
        }

        /// <summary>
        /// Written only by the controller's OnReturn, which keeps it in step with SelectedSnapshot.
        /// </summary>
        public bool IsFinished
        {
            get;
            set;
        }
    }

    public class SnapshotSelectionWizardController : WizardController
    {
        private SnapshotSelectionWizardData data;

        private readonly String windowTitle;
        private readonly String panelSummary;

        public SnapshotSelectionWizardController(DependencyObject parentControl, String title, String windowTitle, String panelTitle, com.ibm.team.filesystem.rest.client.sync.WorkspaceSyncDTO workspaceSyncDTO)
            : base(parentControl, title)
        {
            // Assigned to WizardData so that pages can reach it through Controller.WizardData.
            this.data = new SnapshotSelectionWizardData(workspaceSyncDTO);
            this.WizardData = data;
            this.windowTitle = windowTitle;
            // The panel title is kept as the summary shown at the top of page 2.
            this.panelSummary = panelTitle;
        }

        public SnapshotSelectionWizardController(DependencyObject parentControl, String title, String windowTitle, String panelTitle, String repositoryURL)
            : base(parentControl, title)
        {
            this.data = new SnapshotSelectionWizardData(repositoryURL);
            this.windowTitle = windowTitle;
            this.panelSummary = panelTitle;
            this.WizardData = data;
        }

        /// <summary>
        /// Create the first page of the wizard
        /// </summary>
        /// <returns>The page</returns>
        public override Page CreateFirstPage()
        {
            // Page 1's view is self contained, so we can create and pass in the data context
            var repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(data.RepositoryURL);
            // The repository is looked up by URL each time this page is created, replacing any
            // earlier picker context.
            data.WorkspaceStreamPickerData = new WorkspaceStreamPickerDataContext(repo);
            return new SnapshotSelectionWizard_Page1(windowTitle, this);
        }

        /// <summary>
        /// Create the next page of the wizard
        /// </summary>
        /// <param name="currentPage">The current page</param>
        /// <returns>The next page</returns>
        public override Page CreateNextPage(Page currentPage)
        {
            // A new collection is made before page 2 is built, because page 2 binds to this
            // instance in its constructor and then fills it.
            this.data.SnapshotListForSelectedWorkspace = new ObservableCollection<SnapshotListDialogData>();
            return new SnapshotSelectionWizard_Page2(windowTitle, this, panelSummary);
        }
        public override void OnReturn(object sender, WizardReturnEventArgs e)
        {
            // OK with no snapshot selected counts as not finished, and the else branch clears any
            // stale selection.
            if (e.Result == WizardResult.OK && this.data.SelectedSnapshot != null)
            {
                this.data.IsFinished = true;
            }
            else
            {
                this.data.IsFinished = false;
                this.data.SelectedSnapshot = null;
            }

            // The flags are updated before base.OnReturn runs.
            base.OnReturn(sender, e);
        }
    }
}
