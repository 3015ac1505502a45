/*
 * Runs the first add-component wizard page, where the user picks where the component comes from.
 * The constructor takes the controller's AddComponentWizardData and binds the page to it.
 * OnSourceSelection turns the checked radio button into two flags on that data.
 * WorkspaceWithComponents keeps a repository, a workspace and its components together.
 */
using System.Collections.Generic;
using System.Windows;

using System.Windows.Controls;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.scm.ui.wizards.selectionwizard;

namespace com.ibm.team.scm.ui.wizards.addcomponent
{
	/// <summary>
	/// Interaction logic for AddComponent_Page1.xaml
	/// </summary>

	public partial class AddComponent_Page1 : RTCPage
	{
		private AddComponentWizardData data;

		// CONSTRUCTOR
		public AddComponent_Page1(SelectionWizardController controller)
		{
			Controller = controller;
			data = Controller.WizardData as AddComponentWizardData;
			// DataContext is set before InitializeComponent, so the bindings the XAML creates see
			// the wizard data from the start.
			DataContext = data;
			InitializeComponent();
			ButtonPanel.SetNavigationHandler(this);
		}

        // EVENTS - OnSourceSelection
        void OnSourceSelection(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true treats unchecked and
            // indeterminate alike. The two flags encode three sources: baseline is (true, false),
            // snapshot is (false, true), and neither flag set means the source-control case.
            if (RadioButton_ComponentBaseline.IsChecked == true)
            {
                // Source is baseline
                data.SelectBaselineAsSource = true;
                data.SelectBaselineSetAsSource = false;
            }
            else if (RadioButton_ComponentFromSnapshot.IsChecked == true)
            {
                // Source is snapshot
                data.SelectBaselineAsSource = false;
                data.SelectBaselineSetAsSource = true;
            }
            else
            {
                // Source is source control
                data.SelectBaselineAsSource = false;
                data.SelectBaselineSetAsSource = false;
            }
        }
	}

	// IMPLEMENTATION DETAILS
	internal class WorkspaceWithComponents
	{
		// PROPERTIES
		internal com.ibm.team.repository.common.ITeamRepository Repository { get; private set; }
		/// <summary>
		/// The setters are private, so all three values are fixed at construction. The component
		/// list is stored by reference and is not copied.
		/// </summary>
		internal com.ibm.team.scm.Workspace Workspace { get; private set; }
		internal List<com.ibm.team.scm.common.ComponentWorkingCopy> Components { get; private set; }

		// CONSTRUCTOR
		internal WorkspaceWithComponents(com.ibm.team.repository.common.ITeamRepository repository, com.ibm.team.scm.Workspace workspace, List<com.ibm.team.scm.common.ComponentWorkingCopy> components)
		{
			this.Repository = repository;
			this.Workspace = workspace;
			this.Components = components;
		}
	}
}
