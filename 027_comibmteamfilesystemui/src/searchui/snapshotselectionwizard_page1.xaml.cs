/*
 * Drives the first page of the snapshot selection wizard. It binds to the wizard's shared data,
 * sets up the workspace/stream picker from that data, and keeps SelectedWorkspace and the Next
 * button in step with the picker's selection events. A double click stores the selection and
 * advances at once.
 */
using System;
using System.Windows;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.foundation.ui.wizards;

namespace com.ibm.team.filesystem.ui.searchui
{
    /// <summary>
    /// Interaction logic for SnapshotSelectionWizard_Page1.xaml
    /// </summary>
    public partial class SnapshotSelectionWizard_Page1 : RTCPage
    {

        private SnapshotSelectionWizardData data;

        public SnapshotSelectionWizard_Page1(String windowTitle, WizardController wizardController) : base(windowTitle, wizardController)
        {
            InitializeComponent();
            // The lines below use data directly, so the controller's WizardData must be a
            // SnapshotSelectionWizardData.
            data = Controller.WizardData as SnapshotSelectionWizardData;
            DataContext = data;
            ButtonPanel.SetNavigationHandler(this);
            WorkspaceStreamPicker.InitPicker(data.WorkspaceStreamPickerData);
            WorkspaceStreamPicker.WorkspaceStreamDoubleClicked += PerformOpenWorkspaceStream;
            WorkspaceStreamPicker.WorkspaceStreamSelected += PerformWorkspaceStreamSelected;
            WorkspaceStreamPicker.WorkspaceStreamUnselected += PerformWorkspaceStreamUnselected;
        }

        private void PerformOpenWorkspaceStream(object sender, EventArgs e)
        {
            data.SelectedWorkspace = WorkspaceStreamPicker.GetSelectedWorkspaceStream();
            // Advances without waiting for the Next button, using the workspace just stored.
            GoNext();
        }

        private void PerformWorkspaceStreamSelected(object sender, EventArgs e)
        {
            data.SelectedWorkspace = WorkspaceStreamPicker.GetSelectedWorkspaceStream();
            ButtonPanel.EnableNextButton = true;
        }

        private void PerformWorkspaceStreamUnselected(object sender, EventArgs e)
        {
            // Clearing the selection also disables Next, so the page cannot advance with no
            // workspace chosen.
            data.SelectedWorkspace = null;
            ButtonPanel.EnableNextButton = false;
        }
    }
}
