using System;
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;

namespace com.ibm.team.scm.ui.handlers
{
    /// <summary>
    /// After new baselines: reads the components of the workspace again, so that its kept
    /// copy (and the views showing it) carry their new baselines.
    /// </summary>
    public static class ComponentBaselineUpdater
    {
        public static void UpdateBaselineInformation(string repositoryURI, string workspaceItemId)
        {
            ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURI);
            WorkspaceWorkingCopy workspace = repository == null ? null : WorkspaceRegistry.DefaultInstance.GetWorkspace(repository, workspaceItemId);
            if (workspace == null)
            {
                return;
            }
            WorkspaceRegistry.DefaultInstance.GetComponentsForWorkspace(workspace, true, null);
            ScmEventMediator.DefaultInstance.OnWorkspaceRefreshed(workspace);
        }
    }

    /// <summary>
    /// Tells listeners that the read access of files or folders was changed.
    /// </summary>
    public class ReadAccessEventsMediator
    {
        private static readonly ReadAccessEventsMediator defaultInstance = new ReadAccessEventsMediator();

        public static ReadAccessEventsMediator DefaultInstance
        {
            get { return defaultInstance; }
        }

        public event EventHandler<EventArgs> ReadAccessPermissionChanged;

        public void RaiseReadAccessPermissionChangedEvent(object sender, EventArgs e)
        {
            EventHandler<EventArgs> handler = ReadAccessPermissionChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
