using System.Windows;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.menucontributions;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.common;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;

namespace com.ibm.team.scm.build
{
    /// <summary>
    /// The build provider that the build UI (004) asks for its request build dialog and for the
    /// values of workspace properties: the request build dialog of this part, and the workspace
    /// picker. ScmBuildDefinitionMenuContribution sets it when the registry makes it.
    /// </summary>
    internal class ScmBuildProvider : IBuildProviderInterface
    {
        public bool IsProprtyRichEditable(string propertyType)
        {
            return BuildPropertyData.WORKSPACE_KIND.Equals(propertyType);
        }

        /// <summary>
        /// The item id and the name of the workspace the user picks; both null when the user
        /// cancels.
        /// </summary>
        public void GetPropertyFromUser(DependencyObject parent, ITeamRepository repository, out string internalValue, out string displayValue)
        {
            internalValue = null;
            displayValue = null;
            WorkspaceStreamPickerDialog dialog = new WorkspaceStreamPickerDialog(parent, new WorkspaceStreamPickerDataContext(repository, false));
            WPFUtil.ShowModalDialog(dialog);
            if (dialog.DialogResult == true && dialog.SelectedWorkspace != null)
            {
                internalValue = dialog.SelectedWorkspace.ItemId;
                displayValue = dialog.SelectedWorkspace.Name;
            }
        }

        public com.ibm.team.build.ui.RequestBuild GetRequestBuild(DependencyObject parent, BuildDefinitionWrapper wrapper)
        {
            return new ui.RequestBuild(parent, wrapper);
        }
    }
}
