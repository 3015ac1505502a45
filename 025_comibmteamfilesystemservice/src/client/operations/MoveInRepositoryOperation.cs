using com.ibm.team.filesystem.client.dilemma;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client.workspace;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.dtos;
using com.ibm.team.scm;

namespace com.ibm.team.filesystem.client.operations
{
    /// <summary>
    /// Moves a shared folder of the sandbox into another component of its workspace, in the
    /// repository. It fails (Result tells why) while the folder's components have changes that
    /// are not checked in, unless the pending changes dilemma says to check them in, or while
    /// the sandbox is out of sync.
    /// </summary>
    public class MoveInRepositoryOperation : AbstractOperation
    {
        private readonly ResourcePropertiesDTO source;
        private readonly Component targetComponent;

        /// <summary>Set once the user was asked about the changes not checked in.</summary>
        public bool flagConfigurationsWithUnCheckedInChanges;

        public MoveInRepositoryOperation(ResourcePropertiesDTO source, Component targetComponent)
        {
            this.source = source;
            this.targetComponent = targetComponent;
            PendingChangesDilemma = new PendingChangesDilemma();
            OutOfSyncDilemma = new OutOfSyncDilemma();
        }

        public PendingChangesDilemma PendingChangesDilemma { get; private set; }

        public OutOfSyncDilemma OutOfSyncDilemma { get; private set; }

        public MoveFoldersInWorkspaceResultDTO Result { get; private set; }

        public override bool Run(IProgressMonitor monitor)
        {
            FilesystemClient client = FilesystemClient.DefaultInstance;
            string sandbox = source.Path.SandboxPath;
            Result = client.MoveInRepository(sandbox, PathUtil.GetResourcePath(source.Path.RelativePath),
                client.GetRepositoryUrl(source.Share.RepositoryId), source.Share.ContextItemId, targetComponent.ItemId,
                PendingChangesDilemma.Instruction, OutOfSyncDilemma.Instruction, monitor);
            return Result == null || (Result.OutOfSyncShares == null && Result.ConfigurationsWithUnCheckedInChanges == null);
        }
    }
}
