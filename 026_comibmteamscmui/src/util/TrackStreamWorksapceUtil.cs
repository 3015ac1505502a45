using System.Windows;
using com.ibm.team.repository.common;
using com.ibm.team.scm.ui.wizards.loadrepositoryworkspace;

namespace com.ibm.team.scm.ui.util
{
    /// <summary>
    /// Tracks a workspace or stream in the pending changes view: the load wizard asks for the
    /// sandbox and connects it to the workspace (or stream) without loading anything.
    /// </summary>
    public static class TrackStreamWorksapceUtil
    {
        public static void StartTracking(object sender, DependencyObject parent, ITeamRepository repository, string workspaceItemId, bool isStream)
        {
            new LoadWizardData(parent, repository, workspaceItemId, null,
                isStream ? LoadWizardData.LoadRepoOption.TRACK_STREAM : LoadWizardData.LoadRepoOption.DO_NOT_LOAD).Show();
        }
    }
}
