using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Navigation;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.workitem.ui.wizards.common;
using com.ibm.team.workitem.ui.projectareaselection;
using com.ibm.team.foundation.ui.wizards;

namespace com.ibm.team.workitem.ui.wizards.newworkitem {
    /// <summary>
    /// Interaction logic for NewWorkItemWizardMain.xaml
    /// </summary>
    public partial class NewWorkItemWizardMain : NavigationWindow, INewWorkItemWizardContext {
        private readonly ITeamRepository restrictToRepository;
        private ProjectAreaWorkingCopy projectArea;
        /// <summary>
        /// Captured once at construction. If no default existed then, every ProjectArea assignment
        /// also sets the global default.
        /// </summary>
        private readonly bool noDefaultArea; // whether or not a default project area is initially set

        public NewWorkItemWizardMain(DependencyObject parent)
            : this(parent, null, null) {
        }

        public NewWorkItemWizardMain(DependencyObject parent, ProjectAreaWorkingCopy projectArea)
            : this(parent, projectArea != null ? projectArea.Parent : null, projectArea) {
        }

        public NewWorkItemWizardMain(DependencyObject parent, ITeamRepository repository, ProjectAreaWorkingCopy projectArea) {
            InitializeComponent();
            restrictToRepository = repository;
            // Checked before a project area is assigned, so the result reflects the default as it
            // stood before the wizard opened.
            noDefaultArea = ConnectedProjectAreas.DefaultInstance.GetDefaultProjectArea(true) == null;

            if (projectArea != null) {
                this.projectArea = projectArea;
            } else {
                // fall back to first available project area
                this.projectArea = GetFallBackProjectArea();
            }

            var launcher = new NewWorkItemWizardLauncher(this);
            launcher.WizardReturn += wizardLauncher_WizardReturn;
            // Navigation happens after projectArea is set, so the launcher sees the initial area.
            Navigate(launcher);

            // Parents this WPF window to the host's Win32 window so it stays owned by the host.
            WPFUtil.ParentToWin32Window(parent, this);
        }

        public NewWorkItemWizardMain(DependencyObject parent, ITeamRepository repository) {
            InitializeComponent();
            restrictToRepository = repository;
            // Starting with no area means the launcher begins on project area selection,
            // restricted to the repository.
            projectArea = null;
            noDefaultArea = ConnectedProjectAreas.DefaultInstance.GetDefaultProjectArea(true) == null;

            NewWorkItemWizardLauncher launcher = new NewWorkItemWizardLauncher(this);
            launcher.WizardReturn += wizardLauncher_WizardReturn;
            Navigate(launcher);

            WPFUtil.ParentToWin32Window(parent, this);
        }

        /**
         * If the parameter is true the wizard will start with the built-in types page
         * Otherwise it will use the fall back project area
         */
        public NewWorkItemWizardMain(DependencyObject parent, bool isProjectAreaStartPage) {
            InitializeComponent();

            if (isProjectAreaStartPage) {
                projectArea = null;
                restrictToRepository = null;
                noDefaultArea = ConnectedProjectAreas.DefaultInstance.GetDefaultProjectArea(true) == null;
            } else {
                // Both branches ignore any repository restriction; the fallback is the first
                // connected area from any repository, or null.
                projectArea = GetFallBackProjectArea();
                restrictToRepository = null;
                noDefaultArea = ConnectedProjectAreas.DefaultInstance.GetDefaultProjectArea(true) == null;
            }

            NewWorkItemWizardLauncher launcher = new NewWorkItemWizardLauncher(this);
            launcher.WizardReturn += wizardLauncher_WizardReturn;
            Navigate(launcher);

            WPFUtil.ParentToWin32Window(parent, this);
        }

        private void wizardLauncher_WizardReturn(object sender, WizardReturnEventArgs e) {
            // Only an INewWorkItemWizardContext payload is applied. Any other result leaves
            // DialogResult unset.
            var context = e.Data as INewWorkItemWizardContext;
            if (context != null) {
                ProjectArea = context.ProjectArea;
                Type = context.Type;
                // Setting DialogResult closes the window; it is true only when the wizard
                // finished.
                DialogResult = e.Result == WizardResult.Finished;
            }
        }

        private List<ProjectAreaWorkingCopy> GetConnectedProjectAreas() {
            var connectedProjectAreas = restrictToRepository != null
                                            ? ProjectAreaPicker.GetAllConnectedProjectAreas(restrictToRepository,
                                                                                            false)
                                            : ProjectAreaPicker.GetAllConnectedProjectAreas(false);
            return connectedProjectAreas;
        }

        /// <summary>
        /// Ignores restrictToRepository, so the first connected area from any repository can be
        /// picked. Returns null when none are connected.
        /// </summary>
        private static ProjectAreaWorkingCopy GetFallBackProjectArea() {
            var allPa = ProjectAreaPicker.GetAllConnectedProjectAreas(false);
            if (allPa != null && allPa.Count > 0) {
                return allPa[0];
            }
            return null;
        }

        #region INewWorkItemWizardContext Members

        /**
         * In addition to the fields set the project area 
         * is also set as the default project area for the launcher if the previous
         * default project area was null
         */
        public ProjectAreaWorkingCopy ProjectArea {
            get {
                return projectArea;
            }
            // Writing this may change the global default project area when noDefaultArea is true.
            set {
                projectArea = value;
                if (noDefaultArea) {
                    ConnectedProjectAreas.DefaultInstance.SetDefaultProjectArea(projectArea);
                }
            }
        }

        public WorkItemType Type { get; set; }

        public ProjectAreaWorkingCopy LastProjectAreaUsed { get; set; }

        /**
         * Provides the project areas currently connected in the workbench
         * Unfortunately the list of project areas can be modified in the background
         * which means that the project areas loaded previously are no longer available
         */
        public List<ProjectAreaWorkingCopy> AvailableProjectAreas { get { return GetConnectedProjectAreas(); } }

        #endregion
    }
}
