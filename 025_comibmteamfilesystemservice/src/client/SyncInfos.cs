using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The state of one path of the sandbox, worked out from the sandbox's sync view.
    /// </summary>
    public class SyncInfo
    {
        public bool Shared { get; set; }
        public bool Ignored { get; set; }
        /// <summary>A local change or an outgoing change set touches the path.</summary>
        public bool Outgoing { get; set; }
        /// <summary>An incoming change set touches the path.</summary>
        public bool Incoming { get; set; }
        public bool Conflict { get; set; }
        /// <summary>The path is a local addition not yet checked in.</summary>
        public bool Addition { get; set; }

        /// <summary>
        /// The state of the path (relative to the sandbox, '/' separators) in the view. A path
        /// counts as shared when it lies below a loaded component's folder that the view names.
        /// </summary>
        public static SyncInfo Compute(SyncViewDTO view, String relativePath)
        {
            return Fill(new SyncInfo(), view, relativePath);
        }

        internal static T Fill<T>(T info, SyncViewDTO view, String relativePath) where T : SyncInfo
        {
            String path = Normalize(relativePath);
            foreach (WorkspaceSyncDTO workspace in view == null || view.Workspaces == null ? new WorkspaceSyncDTO[0] : view.Workspaces)
            {
                foreach (ComponentSyncDTO component in workspace.Components ?? new ComponentSyncDTO[0])
                {
                    foreach (UnresolvedFolderSyncDTO folder in component.Unresolved ?? new UnresolvedFolderSyncDTO[0])
                    {
                        foreach (LocalChangeSyncDTO change in folder.LocalChanges ?? new LocalChangeSyncDTO[0])
                        {
                            if (SamePath(change.Path, path))
                            {
                                info.Outgoing = info.Shared = true;
                                info.Addition |= change.AdditionType;
                            }
                        }
                        foreach (ConflictSyncDTO conflict in folder.Conflicts ?? new ConflictSyncDTO[0])
                        {
                            if (SamePath(conflict.PathHint, path))
                            {
                                info.Conflict = info.Shared = true;
                            }
                        }
                    }
                    foreach (ChangeSetSyncDTO changeSet in component.OutgoingChangeSetsAfterBasis ?? new ChangeSetSyncDTO[0])
                    {
                        info.Outgoing |= Touches(changeSet, path);
                    }
                    foreach (ChangeSetSyncDTO changeSet in component.IncomingChangeSetsAfterBasis ?? new ChangeSetSyncDTO[0])
                    {
                        info.Incoming |= Touches(changeSet, path);
                    }
                }
            }
            info.Shared |= info.Outgoing || info.Incoming;
            return info;
        }

        private static bool Touches(ChangeSetSyncDTO changeSet, String path)
        {
            return (changeSet.Changes ?? new ChangeFolderSyncDTO[0])
                .SelectMany(folder => folder.Changes ?? new ChangeSyncDTO[0])
                .Any(change => SamePath(change.PathHint, path));
        }

        internal static String Normalize(String path)
        {
            return (path ?? String.Empty).Replace('\\', '/').Trim('/');
        }

        internal static bool SamePath(String a, String b)
        {
            return a != null && String.Equals(Normalize(a), Normalize(b), StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// A component loaded in the sandbox, of a workspace of a repository.
    /// </summary>
    public class LoadedComponent
    {
        public String repositoryUrl;
        public String workspaceItemId;
        public String componentItemId;
        public String componentName;
    }

    /// <summary>
    /// An outgoing change set that touches the files asked about, with where it comes from and
    /// where it flows to.
    /// </summary>
    public class OutgoingFileSyncInformation
    {
        public String changesetId;
        public String changeSetComment;
        public String sourceRepositoryURI;
        public String sourceWorkspaceId;
        public String targetWorkspaceId;
        public WorkspaceSyncDTO wkspSyncDTO;
        public ComponentSyncDTO compSyncDTO;
        public ChangeSetSyncDTO changeSetSyncDTO;
    }

    /// <summary>
    /// An incoming change set that touches the files asked about: the versionables it changes,
    /// and their paths before and after.
    /// </summary>
    public class IncomingFileSyncInformation
    {
        public String changeSetItemId;
        public WorkspaceSyncDTO wkspSyncDTO;
        public ComponentSyncDTO compSyncDTO;
        public ChangeSetSyncDTO changeSetSyncDTO;
        public String[] versionableIds;
        public String[] pathHints;
        public String[] newPathHints;
    }

    /// <summary>
    /// An incoming baseline of a component.
    /// </summary>
    public class IncomingBaselineInformation
    {
        public String baselineItemId;
        public WorkspaceSyncDTO wkspSyncDTO;
        public ComponentSyncDTO compSyncDTO;
        public BaselineSyncDTO baselineSyncDTO;
    }

    /// <summary>
    /// A conflict on a versionable: conflictId is the versionable's item id.
    /// </summary>
    public class ConflictFileSyncInfo
    {
        public String conflictId;
        public String path;
        public String conflictType;
        public WorkspaceSyncDTO wkspSyncDTO;
        public ComponentSyncDTO compSyncDTO;
    }

    /// <summary>
    /// A local change not yet checked in.
    /// </summary>
    public class UnresolvedFileSyncInfo
    {
        public String sandboxPath;
        public String path;
        public String workspaceItemId;
        public String componentItemId;
    }

    /// <summary>
    /// An ignore rule of a sandbox folder.
    /// </summary>
    public class IgnoreRuleDTO
    {
        public String FolderPath { get; set; }
        public String Scope { get; set; }
        public String Pattern { get; set; }
    }
}

namespace com.ibm.team.filesystem.client.rest.parameters
{
    /// <summary>
    /// The change set that was created.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.client.rest.parameters")]
    public class CreateResultDTO : Value
    {
        [DataMember(Name = "changeSetItemId", Order = 1)]
        public String ChangeSetItemId { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.client.rest.parameters")]
    public class UndoLocalChangesResultDTO : com.ibm.team.filesystem.rest.client.changeset.CheckInResultDTO
    {
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.client.rest.parameters")]
    public class UnlockResourcesResultDTO : com.ibm.team.filesystem.rest.client.changeset.CheckInResultDTO
    {
    }
}
