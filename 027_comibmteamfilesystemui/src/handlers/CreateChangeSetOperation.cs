/*
 * Asks the filesystem client to create a change set for each component in turn and collects its
 * replies, in the same order, into Results. Progress counts one unit per component through a
 * sub-monitor, cancellation is checked before each call, and the monitor is finished even when a
 * call throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;

namespace com.ibm.team.filesystem.ui.handlers
{
    /// <summary>
    /// Creates a new change set (without a comment) in each of the components, by the daemon of
    /// their sandbox; Results holds what the daemon answered for each.
    /// </summary>
    public class CreateChangeSetOperation : AbstractOperation
    {
        private readonly List<ComponentArtifact> components;

        public CreateChangeSetOperation(List<ComponentArtifact> components)
        {
            // A null list becomes empty and null entries are dropped, so Run never dereferences a
            // null component; the stored list is a new copy, unaffected by later edits to the
            // caller's list.
            this.components = components == null ? new List<ComponentArtifact>() : components.Where(c => c != null).ToList();
        }

        public List<com.ibm.team.filesystem.client.rest.parameters.CreateResultDTO> Results { get; private set; }

        public override bool Run(IProgressMonitor monitor)
        {
            // Math.Max keeps the total work at least 1, so with zero components the task still
            // begins with 1 unit.
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, Math.Max(components.Count, 1));
            try
            {
                // Results is replaced on every run; if a call throws, it keeps only the replies
                // gathered before that call.
                Results = new List<com.ibm.team.filesystem.client.rest.parameters.CreateResultDTO>();
                foreach (ComponentArtifact component in components)
                {
                    ProgressMonitorUtil.CheckCancel(monitor);
                    Results.Add(FilesystemClient.DefaultInstance.CreateNewChangeSet(component.cfa, component.workspaceArtifact.contextWorkspace.RepositoryUrl,
                        component.workspaceArtifact.contextWorkspace.WorkspaceItemId, component.component.ComponentItemId, new SubProgressMonitor(monitor, 1)));
                }
                return true;
            }
            finally
            {
                monitor.Done();
            }
        }
    }
}
