/*
 * Adapts the first new-workspace page for the rule wizard. With hideFlow, the flow choice is fixed
 * to flow-to-stream and hidden, the stream tree is enabled, and Next stays off until the rule
 * wizard data holds a seed stream.
 */
using System.Windows;
using com.ibm.team.scm.ui.wizards.newrepositoryworkspace;

namespace com.ibm.team.scm.ui.wizards.createNewRepositoryWorkspaceRule
{
	public class CreateRepositoryWorkspaceRulePage1 : NewRepositoryWorkspace_Page1
	{
		public CreateRepositoryWorkspaceRulePage1(NewRepositoryWorkspaceWizardController controller, bool hideFlow, string title)
			: base(controller)
		{
			if (hideFlow)
			{
				RadioButton_BackupWork.IsEnabled = false;
				RadioButton_BackupWork.Visibility = Visibility.Collapsed;
				RadioButton_FlowToStream.IsChecked = true;
				RadioButton_FlowToStream.Visibility = Visibility.Collapsed;
				TreeView_ProjectArea.IsEnabled = true;
				WindowTitle = title;
				Button_Next.IsEnabled = false;
			}
		}

		internal override void EnableNextButton(bool isEnable)
		{
			if (!isEnable)
			{
				Button_Next.IsEnabled = false;
				return;
			}
			// Even when the caller asks to enable Next, it stays disabled unless the wizard data
			// is rule data with a seed stream. A failed cast counts as having no stream.
			CreateRepositoryWorkspaceRuleWizardData ruleData = Controller.WizardData as CreateRepositoryWorkspaceRuleWizardData;
			if (ruleData == null || ruleData.SeedStream == null)
			{
				Button_Next.IsEnabled = false;
				return;
			}
			Button_Next.IsEnabled = true;
		}
	}
}
