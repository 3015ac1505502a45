using System.Windows;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;

namespace com.ibm.team.scm.build
{
    /// <summary>
    /// Picks a workspace or stream of the repository of a build result or build definition.
    /// </summary>
    internal static class Util
    {
        public static BasicWorkspaceDetails GetSelectedWorkspaceOrStream(BuildResultWrapper build, bool showRepositoryPicker)
        {
            return GetSelectedWorkspaceOrStream(null, build.RepositoryURL, showRepositoryPicker, com.ibm.team.scm.SelectionType.COMMON);
        }

        public static BasicWorkspaceDetails GetSelectedWorkspaceOrStream(DependencyObject parent, BuildDefinitionWrapper definition, bool showRepositoryPicker, com.ibm.team.scm.SelectionType selection)
        {
            return GetSelectedWorkspaceOrStream(parent, definition.RepositoryURL, showRepositoryPicker, selection);
        }

        /// <summary>
        /// The workspace or stream chosen (only streams or only workspaces when the selection says
        /// so), or null when the user cancels.
        /// </summary>
        internal static BasicWorkspaceDetails GetSelectedWorkspaceOrStream(DependencyObject parent, string repositoryUrl, bool showRepositoryPicker, com.ibm.team.scm.SelectionType selection)
        {
            ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryUrl);
            WorkspaceStreamPickerDialog dialog = new WorkspaceStreamPickerDialog(parent, new WorkspaceStreamPickerDataContext(repository, showRepositoryPicker,
                selection == com.ibm.team.scm.SelectionType.STREAM, selection == com.ibm.team.scm.SelectionType.WORKSPACE));
            return dialog.ShowModalDialog() == true ? dialog.SelectedWorkspace : null;
        }
    }
}
