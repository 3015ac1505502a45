using System;
using System.Collections.Generic;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui;

namespace com.ibm.team.filesystem.ui.sandboxexplorer
{
    /// <summary>
    /// What a share of sandbox folders runs with: the share wizard's answer, the sandbox and the
    /// folders.
    /// </summary>
    public class ShareArguments
    {
        public WizardOutput Output { get; set; }

        public string Sandbox { get; set; }

        public bool ShareSolution { get; set; }

        public IList<string> ShareRoots { get; set; }
    }

    /// <summary>
    /// Shares sandbox folders in the repository and stops sharing them, by the sandbox's daemon.
    /// </summary>
    public static class ShareDisconnectUtility
    {
        /// <summary>
        /// The item id the share wizard gives a component that it is to create.
        /// </summary>
        public const string NEW_COMPONENT = "new";

        /// <summary>
        /// Shares the roots in the workspace and component that the wizard chose; a new workspace
        /// (named, from the seed workspace) or a new component is created by the share.
        /// </summary>
        public static ShareResultDTO Share(ShareArguments args, out bool newComponentCreated, out bool newWorkspaceCreated,
            out WorkspaceWorkingCopy shareToNewComponentWorkspace, IProgressMonitor monitor)
        {
            WizardOutput output = args.Output;
            newWorkspaceCreated = !String.IsNullOrEmpty(output.NewWorkspace);
            newComponentCreated = output.Component != null && output.Component.ItemId == NEW_COMPONENT;
            string workspaceItemId = newWorkspaceCreated || output.Workspace == null ? null : output.Workspace.ItemId;
            string seedItemId = newWorkspaceCreated && output.SeedWorkspace != null ? output.SeedWorkspace.ItemId : null;
            string componentItemId = output.Component == null || newComponentCreated ? null : output.Component.ItemId;
            string newComponentName = newComponentCreated ? output.Component.Name : null;

            ShareResultDTO result = FilesystemClient.DefaultInstance.Share(args.Sandbox, output.Repository.ConnectionInfo.RepositoryURI,
                workspaceItemId, newWorkspaceCreated ? output.NewWorkspace : null, seedItemId, componentItemId, newComponentName,
                args.ShareRoots, output.NewIgnoreRules, monitor);

            shareToNewComponentWorkspace = new WorkspaceWorkingCopy(output.Repository, result != null && result.Workspace != null ? result.Workspace : output.Workspace);
            return result;
        }

        /// <summary>
        /// Stops sharing the roots; their files stay in the sandbox.
        /// </summary>
        public static object Disconnect(DisconnectArguments args, IProgressMonitor monitor)
        {
            FilesystemClient.DefaultInstance.Disconnect(args.Sandbox, args.ShareRoots, monitor);
            return null;
        }
    }
}
