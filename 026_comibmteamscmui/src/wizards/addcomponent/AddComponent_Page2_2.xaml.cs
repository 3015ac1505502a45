/*
 * Lets the user pick a workspace or stream for the component through a picker initialised with the
 * wizard's WorkspaceStreamPickerData. Picker events keep data.SelectedWorkspace in step with the
 * picker selection and enable Next only while a selection exists. A double-click moves straight to
 * the next page. GoNext first runs the optional validator, and if it fails the page shows a
 * warning and stays.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using com.ibm.team.filesystem.client;
using com.ibm.team.scm;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.scm.ui.wizards.selectionwizard;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.core;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.ui.dialogs;

namespace com.ibm.team.scm.ui.wizards.addcomponent
{
	/// <summary>
	/// Interaction logic for AddComponent_Page2_2.xaml
	/// </summary>

    public partial class AddComponent_Page2_2 : RTCPage
    {
		AddComponentWizardData data;

        /// <summary>
        /// Checks the selection before the wizard goes on; none lets every selection pass.
        /// </summary>
        private readonly SelectionWizardGoNextValidator validator;

        private bool SelectionIsValid()
        {
            if (validator == null)
            {
                return true;
            }
            // The page is handed to the validator before every Validate call. On failure,
            // errorMessage holds the text shown in the warning dialog.
            validator.SetWizadPageToValidate(this);
            string errorMessage;
            if (validator.Validate(out errorMessage))
            {
                return true;
            }
            WPFUtil.ShowModalDialog(new BasicMessageDialog(Controller.Parent, Controller.DialogTitle, errorMessage,
                System.Drawing.SystemIcons.Warning, MessageBoxButton.OK, MessageBoxResult.OK));
            return false;
        }

		public AddComponent_Page2_2(SelectionWizardController controller, SelectionWizardGoNextValidator validator = null)
        {
            this.validator = validator;
            this.Controller = controller;
			data = this.Controller.WizardData as AddComponentWizardData;
            InitializeComponent();
			this.DataContext = data;
            ButtonPanel.SetNavigationHandler(this);
			// Picker is created by InitializeComponent, so it is initialised only after that call.
			// Its events are attached after initialisation.
			Picker.InitPicker(data.WorkspaceStreamPickerData);
			Picker.WorkspaceStreamDoubleClicked += new EventHandler(PerformOpenWorkspaceStream);
			Picker.WorkspaceStreamSelected += new EventHandler(PerformWorkspaceStreamSelected);
			Picker.WorkspaceStreamUnselected += new EventHandler(PerformWorkspaceStreamUnselected);
        }

		#region Picker event handling
		private void PerformOpenWorkspaceStream(object sender, EventArgs e) {
			data.SelectedWorkspace = Picker.GetSelectedWorkspaceStream();
			if (data.SelectedWorkspace != null) {
				// A double-click navigates to the controller's next page directly and does not
				// pass through SelectionIsValid, unlike the Next button path through GoNext.
				NavigationService.Navigate(Controller.CreateNextPage(this));
			}
		}
		private void PerformWorkspaceStreamSelected(object sender, EventArgs e) {
			data.SelectedWorkspace = Picker.GetSelectedWorkspaceStream();
			// A null result leaves Next as it was rather than disabling it. Disabling happens in
			// the unselected handler.
			if (data.SelectedWorkspace != null) {
				ButtonPanel.EnableNextButton = true;
			}
		}
		private void PerformWorkspaceStreamUnselected(object sender, EventArgs e) {
			data.SelectedWorkspace = null;
			ButtonPanel.EnableNextButton = false;
		}
		#endregion
	    public override void GoNext()
        {
            if (SelectionIsValid())
            {
                base.GoNext();
            }
        }
    } // AddComponent_Page2_2

}
