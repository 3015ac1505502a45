using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.preference.pages;
using com.ibm.team.foundation.preference.ui;
using com.ibm.team.scm.common.preferences;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.preferences.ui
{
	/// <summary>
	/// Interaction logic for SandboxOptionUI.xaml
	/// </summary>
	public partial class SandboxOptionUI : OptionPageUserControl
	{
		/// <summary>
		/// Option for prompting user while openin solution in sandbox
		/// </summary>
		bool _promptUserForSolutionOpenKey;
		
		/// <summary>
		///	function to initialize UI elements in sandbox option
		/// </summary>
		public SandboxOptionUI()
		{
			InitializeComponent();

			// Use Scm res bundles for strings
			sandboxHeader.Header = ScmUIResources.SANDBOX_GROUP_BOX;
			promptUserForOpenSolutionText.Text = ScmUIResources.PromptSolutionOpenPrefence;
		}

		/// <summary>
		/// This method is called once when the page opens to initialize its UI
		/// </summary>
		public override void InitializeUIOnOpen()
		{
			// The field and the checkbox start from the stored preference, so OnSave writes
			// nothing if the user made no change.
			promptUserForOpenSolution.IsChecked = _promptUserForSolutionOpenKey = ScmPreferences.Instance.PromptUserForSolutionOpen;
		}

		public override void SetOptionPage(TeamConcertOptionPage optionPage)
		{
		}

		/// <summary>
		/// This method is called when the user clicked the "Save" button afte having changed the "modified" flag to true
		/// </summary>
		public override bool OnSave()
		{
			// The preference is written only when it changed, which avoids needless stores.
			if (ScmPreferences.Instance.PromptUserForSolutionOpen
					!= _promptUserForSolutionOpenKey)
			{
				ScmPreferences.Instance.PromptUserForSolutionOpen
					= _promptUserForSolutionOpenKey;				
			}
			return true;
		}

		/// <summary>
		/// function to change the value on click event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBox_PromptUserForOpenSolution_Click(object sender, RoutedEventArgs e)
		{
			// An indeterminate (null) checkbox counts as false.
			_promptUserForSolutionOpenKey = 
				promptUserForOpenSolution.IsChecked.GetValueOrDefault() && promptUserForOpenSolution.IsChecked.HasValue;
		}
	}
}
