/*
 * Opens the create-from-template wizard for the project area that CommandHandlersUtil resolves
 * from the command sender. The command is enabled only when that project area exists and its
 * parent repository is logged in. On execute, the wizard opens only if a project area is also
 * reported as selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.wizards.workitemtemplate;


namespace com.ibm.team.workitem.ui.bindings
{
	public class CreateWorkItemFromTemplateBinding : CommandBinding
    {
		public CreateWorkItemFromTemplateBinding()
		{
			Command = com.ibm.team.workitem.ui.commands.WorkItemCommands.CreateWorkItemfromTemplate;
			CanExecute += OnCreateWorkItemfromTemplateBindingCreateCanExecute;
			Executed += OnCreateWorkItemfromTemplateBindingExecuted;
		}

		static void OnCreateWorkItemfromTemplateBindingExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ProjectAreaWorkingCopy projectArea = CommandHandlersUtil.GetProjectArea(sender);
			if (projectArea != null && CommandHandlersUtil.IsProjectAreaSelected(sender))
			{
				var wizardData = new CreateWorkItemFromTemplateWizardData(projectArea);
				var controller = new CreateWorkItemFromTemplateWizardController(sender as DependencyObject, WorkItemUIResources.WorkItemTemplate_Wizard_Title, wizardData);
				controller.Show();
			}

			// Marked handled even when no wizard opens, so the routed command goes no further.
			e.Handled = true;
		}

		static void OnCreateWorkItemfromTemplateBindingCreateCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			ProjectAreaWorkingCopy projectArea = CommandHandlersUtil.GetProjectArea(sender);
			// A project area with no parent repository disables the command before State is read.
			e.CanExecute = projectArea != null && projectArea.Parent != null && projectArea.Parent.State == TeamRepositoryState.STATE_LOGGED_IN;
		}
	}
}
