using System.Windows;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.menucontributions;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;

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
            BasicWorkspaceDetails workspace = Util.GetSelectedWorkspaceOrStream(parent, repository.ConnectionInfo.RepositoryURI, false, com.ibm.team.scm.SelectionType.COMMON);
            internalValue = workspace == null ? null : workspace.ItemId;
            displayValue = workspace == null ? null : workspace.Name;
        }

        public com.ibm.team.build.ui.RequestBuild GetRequestBuild(DependencyObject parent, BuildDefinitionWrapper wrapper)
        {
            return new ui.RequestBuild(parent, wrapper);
        }
    }
}
