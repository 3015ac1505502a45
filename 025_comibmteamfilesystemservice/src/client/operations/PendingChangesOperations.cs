/*
 * These classes build the requests of the pending changes view's actions and send them through
 * FilesystemClient.DefaultInstance, mostly to the daemon of the sandbox the selected artifacts
 * belong to. Each operation gathers its artifacts into Parms objects, grouped by workspace and
 * component, and adds the current answers of its dilemmas. It runs the call in one unit of
 * progress with Call and keeps the returned DTO in Result. The parameters are rebuilt on every
 * Run, so a caller can set answers on a false Run and run the same object again. The classes at
 * the end derive only from AbstractOperation and carry no dilemma answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using com.ibm.team.filesystem.client.dilemma;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.conflict;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.rest.client.workspace;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.scm;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.filesystem.common.wrappers;

namespace com.ibm.team.filesystem.client.operations
{
    /// <summary>
    /// Base of the operations of the pending changes view: each sends its request, with the
    /// answers its dilemmas hold, to the daemon of the sandbox, and keeps the result. Run is
    /// false when the result tells of something that stopped the operation; the handler then
    /// asks the user, sets the answer on the dilemma and runs the operation again.
    /// </summary>
    public abstract class PendingChangesOperation : AbstractOperation
    {
        /// <summary>
        /// These are the two answers a dilemma field of a request can carry: go on or stop.
        /// </summary>
        public const string CONTINUE = "continue";
        /// <summary>
        /// Every handler set up in this file starts at CANCEL. A first run therefore stops at any
        /// such dilemma and reports it, and goes ahead only after the caller sets CONTINUE.
        /// </summary>
        public const string CANCEL = "cancel";

        /// <summary>
        /// Set once the user was asked about changes that are not checked in.
        /// </summary>
        public bool flagConfigurationsWithUnCheckedInChanges = false;

        /// <summary>
        /// Each operation gets its own dilemmas. Their Instruction is read every time the
        /// parameters are built, so an answer set between runs is sent on the next run.
        /// </summary>
        protected PendingChangesOperation()
        {
            PendingChangesDilemma = new PendingChangesDilemma();
            OutOfSyncDilemma = new OutOfSyncDilemma();
            SandboxUpdateDilemma = new UpdateSandboxDilemma();
        }

        public PendingChangesDilemma PendingChangesDilemma { get; private set; }

        public OutOfSyncDilemma OutOfSyncDilemma { get; private set; }

        /// <summary>
        /// This answer is sent only by the requests that can rewrite the sandbox. CheckInOperation
        /// and DeliverOperation do not send it.
        /// </summary>
        public UpdateSandboxDilemma SandboxUpdateDilemma { get; private set; }

        /// <summary>
        /// The sandbox of the artifacts; the current one when they name none.
        /// </summary>
        protected static String Sandbox(IEnumerable<PendingChangesArtifact> artifacts)
        {
            // The first non-null artifact with a non-empty cfa wins. The other artifacts'
            // sandboxes are not compared, so a mixed selection goes wholly to the first sandbox. A
            // null or empty sequence, or one where no artifact names a sandbox, falls back to the
            // current copy file area of SyncCache.
            String cfa = artifacts == null ? null : artifacts.Where(a => a != null).Select(a => a.cfa).FirstOrDefault(c => !String.IsNullOrEmpty(c));
            return cfa ?? SyncCache.Instance.GetCopyFileArea();
        }

        protected static ParmsWorkspace Workspace(WorkspaceSyncDTO workspace)
        {
            return new ParmsWorkspace { repositoryUrl = workspace.RepositoryUrl, workspaceItemId = workspace.WorkspaceItemId };
        }

        protected static ParmsWorkspace Workspace(String repositoryUrl, String workspaceItemId)
        {
            return new ParmsWorkspace { repositoryUrl = repositoryUrl, workspaceItemId = workspaceItemId };
        }

        protected static ParmsWorkspace Workspace(ComponentArtifact component)
        {
            // A component artifact's workspace is the context workspace of its workspace artifact.
            return Workspace(component.workspaceArtifact.contextWorkspace);
        }

        /// <summary>
        /// The change sets grouped by their workspace and component.
        /// </summary>
        protected static ParmsWorkspaceChangeSets[] ByComponent(IEnumerable<ChangeSetArtifact> changeSets)
        {
            // Change sets without a component artifact are dropped. The key is the repository URL,
            // workspace id and component id, and an anonymous type compares by value. Example: in
            // one workspace, two change sets of component A and one of component B give two
            // entries. Ids are made distinct, so a change set selected twice is sent once.
            return changeSets.Where(c => c != null && c.componentArtifact != null)
                .GroupBy(c => new { c.componentArtifact.workspaceArtifact.contextWorkspace.RepositoryUrl, c.componentArtifact.workspaceArtifact.contextWorkspace.WorkspaceItemId, c.componentArtifact.component.ComponentItemId })
                .Select(g => new ParmsWorkspaceChangeSets
                {
                    workspace = Workspace(g.Key.RepositoryUrl, g.Key.WorkspaceItemId),
                    componentItemId = g.Key.ComponentItemId,
                    changeSetItemIds = g.Select(c => c.changeSet.ChangeSetItemId).Distinct().ToArray()
                }).ToArray();
        }

        protected static ParmsConflict[] Conflicts(IEnumerable<ConflictArtifact> conflicts)
        {
            // There is one entry per non-null conflict, with no grouping and no removal of
            // duplicates. Each entry repeats its workspace and component.
            return conflicts.Where(c => c != null).Select(c => new ParmsConflict
            {
                workspace = Workspace(c.componentArtifact),
                componentItemId = c.componentArtifact.component.ComponentItemId,
                versionableItemId = c.conflict.VersionableItemId
            }).ToArray();
        }

        /// <summary>
        /// Runs the call of the operation in the progress of one unit of work.
        /// </summary>
        protected static T Call<T>(IProgressMonitor monitor, Func<IProgressMonitor, T> call)
        {
            // One unit of work is begun, and the call gets all of it as a SubProgressMonitor.
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, 1);
            try
            {
                return call(new SubProgressMonitor(monitor, 1));
            }
            finally
            {
                // Done runs even when the call throws. The exception then reaches the caller of
                // Run, and the Result assignment in Run never happens, so Result keeps its earlier
                // value.
                monitor.Done();
            }
        }

        protected static bool None<T>(T[] items)
        {
            // Null and empty both count as none.
            return items == null || items.Length == 0;
        }
    }

    /// <summary>
    /// Checks in the unresolved changes of whole workspaces, of components, or the local changes
    /// of one check-in artifact.
    /// </summary>
    public class CheckInOperation : PendingChangesOperation
    {
        private readonly List<WorkspaceArtifact> workspaces;
        private readonly List<ComponentArtifact> components;
        private readonly CheckInArtifact artifact;
        private readonly String comment;

        public bool flagLineDelimiterFailures = false;
        public bool flagEncodingFailures = false;

        /// <summary>
        /// Null lists become empty. The artifact may be null when only whole workspaces or
        /// components are checked in.
        /// </summary>
        public CheckInOperation(List<WorkspaceArtifact> workspaces, List<ComponentArtifact> components, CheckInArtifact artifact, String comment)
        {
            this.workspaces = workspaces ?? new List<WorkspaceArtifact>();
            this.components = components ?? new List<ComponentArtifact>();
            this.artifact = artifact;
            this.comment = comment;
            CommitDilemma = new CommitDilemma();
        }

        public CommitDilemma CommitDilemma { get; private set; }

        public CheckInResultDTO Result { get; set; }

        /// <summary>
        /// Requests are built in this order: one per component of each selected workspace, then one
        /// per distinct selected component, then one for the artifact. A component selected both
        /// ways therefore appears in more than one request.
        /// </summary>
        internal ParmsCheckInChanges GetParms()
        {
            List<ParmsCheckInRequest> requests = new List<ParmsCheckInRequest>();
            foreach (WorkspaceArtifact workspace in workspaces.Where(w => w != null && w.contextWorkspace != null))
            {
                // A workspace whose Components is null adds no request.
                foreach (ComponentSyncDTO component in workspace.contextWorkspace.Components ?? new ComponentSyncDTO[0])
                {
                    requests.Add(new ParmsCheckInRequest { workspace = Workspace(workspace.contextWorkspace), componentItemId = component.ComponentItemId });
                }
            }
            // Components are made distinct by component id and workspace id joined with "|".
            // Selecting the same component twice yields one request, built from the first.
            foreach (ComponentArtifact component in components.Where(c => c != null).GroupBy(c => c.component.ComponentItemId + "|" + c.workspaceArtifact.contextWorkspace.WorkspaceItemId).Select(g => g.First()))
            {
                requests.Add(new ParmsCheckInRequest { workspace = Workspace(component), componentItemId = component.component.ComponentItemId });
            }
            if (artifact != null)
            {
                // changeSetItemId is null when a new change set is asked for or none is given.
                // versionableItemIds is null when checkInAll is set or no local changes are
                // listed; otherwise it holds the distinct target item ids of the local changes.
                // Only this request carries the comment.
                requests.Add(new ParmsCheckInRequest
                {
                    workspace = Workspace(artifact.componentArtifact),
                    componentItemId = artifact.componentArtifact.component.ComponentItemId,
                    changeSetItemId = artifact.newChangeSet || artifact.changeSet == null ? null : artifact.changeSet.ChangeSetItemId,
                    newChangeSet = artifact.newChangeSet,
                    comment = comment,
                    versionableItemIds = artifact.checkInAll || artifact.localChanges == null ? null
                        : artifact.localChanges.Select(l => l.TargetVersionableItemId).Distinct().ToArray()
                });
            }
            // The commit and out-of-sync answers apply to all requests together.
            return new ParmsCheckInChanges
            {
                requests = requests.ToArray(),
                commitDilemmaHandler = CommitDilemma.Instruction,
                outOfSyncInstructions = OutOfSyncDilemma.Instruction
            };
        }

        public override bool Run(IProgressMonitor monitor)
        {
            // The parameters are rebuilt on each run from the current dilemma answers.
            ParmsCheckInChanges parms = GetParms();
            // The sandbox is that of the first workspace, component or artifact component that
            // names one.
            String sandbox = Sandbox(workspaces.Cast<PendingChangesArtifact>().Concat(components)
                .Concat(artifact == null ? new PendingChangesArtifact[0] : new PendingChangesArtifact[] { artifact.componentArtifact }));
            Result = Call(monitor, m => FilesystemClient.DefaultInstance.CheckIn(sandbox, parms, m));
            // Run is false when the daemon returned no result or the result says the check-in was
            // cancelled.
            return Result != null && !Result.Cancelled;
        }
    }

    /// <summary>
    /// Delivers workspaces, components, baselines and change sets to their flow targets.
    /// </summary>
    public class DeliverOperation : PendingChangesOperation
    {
        private readonly List<WorkspaceArtifact> workspaces;
        private readonly List<ComponentArtifact> components;
        private readonly List<BaselineArtifact> baselines;
        private readonly List<ChangeSetArtifact> changeSets;

        public bool flagFlowToNonDefaultTarget = false;
        public bool flagComponentsToFlow = false;
        public bool flagHistoryReorderingRequired = false;

        /// <summary>
        /// For subclasses that make their own request.
        /// </summary>
        protected DeliverOperation()
            : this(null, null, null, null)
        {
        }

        public DeliverOperation(List<WorkspaceArtifact> workspaces, List<ComponentArtifact> components, List<BaselineArtifact> baselines, List<ChangeSetArtifact> changeSets)
        {
            this.workspaces = workspaces ?? new List<WorkspaceArtifact>();
            this.components = components ?? new List<ComponentArtifact>();
            this.baselines = baselines ?? new List<BaselineArtifact>();
            this.changeSets = changeSets ?? new List<ChangeSetArtifact>();
            // Flowing more components and flowing to a non-default target are both refused until
            // the caller sets these fields to CONTINUE.
            DeliverDilemmaHandler = new ParmsDeliverDilemmaHandler { flowComponents = CANCEL, flowToNonDefault = CANCEL };
            // This handler, like DeliverDilemmaHandler, is sent as the object itself, so a change
            // to its field is sent on the next run.
            HistoryDilemmaHandler = new ParmsDeliveryRequiresHistoryReorderingDilemmaHandler { deliveryRequiresHistoryReordering = CANCEL };
        }

        public ParmsDeliverDilemmaHandler DeliverDilemmaHandler { get; set; }

        public ParmsDeliveryRequiresHistoryReorderingDilemmaHandler HistoryDilemmaHandler { get; set; }

        public DeliverResultDTO Result { get; set; }

        /// <summary>
        /// The name of a delivered component, by its id.
        /// </summary>
        public String GetFailingComponentName(String componentItemId)
        {
            // The lookup searches the selected components first, then the components of baselines,
            // then those of change sets, then those of whole workspaces, and returns the first
            // whose id matches. The result is null when nothing matches.
            ComponentSyncDTO component = components.Where(c => c != null).Select(c => c.component)
                .Concat(baselines.Where(b => b != null).Select(b => b.componentArtifact.component))
                .Concat(changeSets.Where(c => c != null).Select(c => c.componentArtifact.component))
                .Concat(workspaces.Where(w => w != null && w.contextWorkspace.Components != null).SelectMany(w => w.contextWorkspace.Components))
                .FirstOrDefault(c => c != null && c.ComponentItemId == componentItemId);
            return component == null ? null : component.ComponentName;
        }

        /// <summary>
        /// There is one flow request per workspace, keyed by repository URL and workspace id,
        /// however many artifacts point to it. Every id list is merged with Distinct. Example:
        /// workspace W with components A and B, plus change set X of A in W, give one request with
        /// components [A, B] and change sets [X].
        /// </summary>
        internal ParmsDeliverChanges GetParms()
        {
            Dictionary<String, ParmsFlowRequest> requests = new Dictionary<String, ParmsFlowRequest>();
            // This finds or creates the request of a workspace. New requests start with empty
            // arrays, so the Concat calls below never see null.
            Func<WorkspaceSyncDTO, ParmsFlowRequest> request = ws =>
            {
                ParmsFlowRequest r;
                if (!requests.TryGetValue(ws.RepositoryUrl + "|" + ws.WorkspaceItemId, out r))
                {
                    r = new ParmsFlowRequest { workspace = Workspace(ws), componentItemIds = new String[0], baselineItemIds = new String[0], changeSetItemIds = new String[0] };
                    requests[ws.RepositoryUrl + "|" + ws.WorkspaceItemId] = r;
                }
                return r;
            };
            foreach (WorkspaceArtifact w in workspaces.Where(w => w != null))
            {
                ParmsFlowRequest r = request(w.contextWorkspace);
                // A workspace adds all of its components, or none when Components is null.
                r.componentItemIds = r.componentItemIds.Concat((w.contextWorkspace.Components ?? new ComponentSyncDTO[0]).Select(c => c.ComponentItemId)).Distinct().ToArray();
            }
            foreach (ComponentArtifact c in components.Where(c => c != null))
            {
                ParmsFlowRequest r = request(c.workspaceArtifact.contextWorkspace);
                r.componentItemIds = r.componentItemIds.Concat(new[] { c.component.ComponentItemId }).Distinct().ToArray();
            }
            foreach (BaselineArtifact b in baselines.Where(b => b != null))
            {
                ParmsFlowRequest r = request(b.componentArtifact.workspaceArtifact.contextWorkspace);
                r.baselineItemIds = r.baselineItemIds.Concat(new[] { b.baseline.BaselineItemId }).Distinct().ToArray();
            }
            foreach (ChangeSetArtifact c in changeSets.Where(c => c != null))
            {
                ParmsFlowRequest r = request(c.componentArtifact.workspaceArtifact.contextWorkspace);
                r.changeSetItemIds = r.changeSetItemIds.Concat(new[] { c.changeSet.ChangeSetItemId }).Distinct().ToArray();
            }
            return new ParmsDeliverChanges
            {
                requests = requests.Values.ToArray(),
                deliverDilemmaHandler = DeliverDilemmaHandler,
                pendingChangesDilemmaHandler = PendingChangesDilemma.Instruction,
                outOfSyncInstructions = OutOfSyncDilemma.Instruction,
                deliveryRequiresHistoryReorderingDilemmaHandler = HistoryDilemmaHandler
            };
        }

        public override bool Run(IProgressMonitor monitor)
        {
            ParmsDeliverChanges parms = GetParms();
            String sandbox = Sandbox(workspaces.Cast<PendingChangesArtifact>().Concat(components).Concat(baselines).Concat(changeSets));
            Result = Call(monitor, m => FilesystemClient.DefaultInstance.Deliver(sandbox, parms, m));
            // When the daemon reports locks that were held, the result is marked cancelled, so Run
            // returns false even if the delivery itself was not cancelled.
            if (Result != null && !None(Result.LocksWereHeld))
            {
                Result.Cancelled = true;
            }
            // Run is false when there is no result or the result is cancelled.
            return Result != null && !Result.Cancelled;
        }
    }

    /// <summary>
    /// Base of the updates of workspaces and their sandbox: accepting, replacing components and
    /// workspaces, replacing flow targets, resuming.
    /// </summary>
    public abstract class WorkspaceUpdateOperation : PendingChangesOperation
    {
        public bool flagComponentReplacementCandidates = false;
        public bool flagComponentFlowAdditions = false;
        public bool flagComponentFlowDeletions = false;
        public bool flagGap = false;

        protected WorkspaceUpdateOperation()
        {
            // The component flow, replacement candidate and overlapping active change set answers
            // all start at cancel. The subclasses share this one handler.
            WorkspaceUpdateDilemmaHandler = new ParmsWorkspaceUpdateDilemmaHandler
            {
                componentFlowDirection = CANCEL,
                componentReplacementCandidatesDirection = CANCEL,
                activeChangeSetsOverlapDirection = CANCEL
            };
        }

        public ParmsWorkspaceUpdateDilemmaHandler WorkspaceUpdateDilemmaHandler { get; private set; }

        public WorkspaceUpdateResultDTO Result { get; set; }

        /// <summary>
        /// Each subclass picks its sandbox: some from their artifacts, others from the current copy
        /// file area.
        /// </summary>
        protected abstract String Sandbox();

        /// <summary>
        /// The request of the update; the dilemma answers are added to it.
        /// </summary>
        protected abstract ParmsWorkspaceUpdate GetUpdate();

        /// <summary>
        /// The subclass builds only the update itself. The four answers are added here, and they
        /// overwrite anything the subclass put in the same fields.
        /// </summary>
        internal ParmsWorkspaceUpdate GetParms()
        {
            ParmsWorkspaceUpdate parms = GetUpdate();
            parms.workspaceUpdateDilemmaHandler = WorkspaceUpdateDilemmaHandler;
            parms.pendingChangesDilemmaHandler = PendingChangesDilemma.Instruction;
            parms.outOfSyncInstructions = OutOfSyncDilemma.Instruction;
            parms.sandboxUpdateDilemmaHandler = SandboxUpdateDilemma.Instruction;
            return parms;
        }

        public override bool Run(IProgressMonitor monitor)
        {
            ParmsWorkspaceUpdate parms = GetParms();
            String sandbox = Sandbox();
            Result = Call(monitor, m => FilesystemClient.DefaultInstance.UpdateWorkspaces(sandbox, parms, m));
            // Run is false when there is no result or the update was cancelled.
            return Result != null && !Result.Cancelled;
        }

        /// <summary>
        /// This builds the same per-workspace flow requests as DeliverOperation.GetParms, but it
        /// groups all artifacts by workspace first and builds each request once.
        /// </summary>
        protected static ParmsFlowRequest[] FlowRequests(IEnumerable<WorkspaceArtifact> workspaces, IEnumerable<ComponentArtifact> components,
            IEnumerable<BaselineArtifact> baselines, IEnumerable<ChangeSetArtifact> changeSets)
        {
            List<ParmsFlowRequest> requests = new List<ParmsFlowRequest>();
            // The four kinds are cast to object so they can share one sequence. The key joins
            // repository URL and workspace id with "|". Example: component C of W and baseline B
            // of W form one group, which gives components [C], baselines [B] and change sets [].
            foreach (IGrouping<String, object> byWorkspace in workspaces.Where(w => w != null).Cast<object>()
                .Concat(components.Where(c => c != null)).Concat(baselines.Where(b => b != null)).Concat(changeSets.Where(c => c != null))
                .GroupBy(a => WorkspaceOf(a).RepositoryUrl + "|" + WorkspaceOf(a).WorkspaceItemId))
            {
                // Every artifact of a group leads to the same workspace key, so the first one
                // supplies the DTO.
                WorkspaceSyncDTO workspace = WorkspaceOf(byWorkspace.First());
                requests.Add(new ParmsFlowRequest
                {
                    workspace = Workspace(workspace),
                    componentItemIds = byWorkspace.OfType<WorkspaceArtifact>().SelectMany(w => (w.contextWorkspace.Components ?? new ComponentSyncDTO[0]).Select(c => c.ComponentItemId))
                        .Concat(byWorkspace.OfType<ComponentArtifact>().Select(c => c.component.ComponentItemId)).Distinct().ToArray(),
                    baselineItemIds = byWorkspace.OfType<BaselineArtifact>().Select(b => b.baseline.BaselineItemId).Distinct().ToArray(),
                    changeSetItemIds = byWorkspace.OfType<ChangeSetArtifact>().Select(c => c.changeSet.ChangeSetItemId).Distinct().ToArray()
                });
            }
            return requests.ToArray();
        }

        /// <summary>
        /// This walks from an artifact up to its workspace's DTO. Anything that is not a workspace,
        /// component or baseline artifact is cast to ChangeSetArtifact, so only these four kinds
        /// may be passed.
        /// </summary>
        private static WorkspaceSyncDTO WorkspaceOf(object artifact)
        {
            if (artifact is WorkspaceArtifact) return ((WorkspaceArtifact)artifact).contextWorkspace;
            if (artifact is ComponentArtifact) return ((ComponentArtifact)artifact).workspaceArtifact.contextWorkspace;
            if (artifact is BaselineArtifact) return ((BaselineArtifact)artifact).componentArtifact.workspaceArtifact.contextWorkspace;
            return ((ChangeSetArtifact)artifact).componentArtifact.workspaceArtifact.contextWorkspace;
        }
    }

    /// <summary>
    /// Accepts workspaces (all incoming of their components), components, baselines and change
    /// sets from the flow targets.
    /// </summary>
    public class WorkspaceUpdateByAcceptOperation : WorkspaceUpdateOperation
    {
        private readonly List<WorkspaceArtifact> workspaces;
        private readonly List<ComponentArtifact> components;
        private readonly List<BaselineArtifact> baselines;
        private readonly List<ChangeSetArtifact> changeSets;

        public WorkspaceUpdateByAcceptOperation(List<WorkspaceArtifact> workspaces, List<ComponentArtifact> components, List<BaselineArtifact> baselines, List<ChangeSetArtifact> changeSets)
        {
            this.workspaces = workspaces ?? new List<WorkspaceArtifact>();
            this.components = components ?? new List<ComponentArtifact>();
            this.baselines = baselines ?? new List<BaselineArtifact>();
            this.changeSets = changeSets ?? new List<ChangeSetArtifact>();
        }

        protected override String Sandbox()
        {
            return Sandbox(workspaces.Cast<PendingChangesArtifact>().Concat(components).Concat(baselines).Concat(changeSets));
        }

        protected override ParmsWorkspaceUpdate GetUpdate()
        {
            // Only the accept list is set. The dilemma answers are added by GetParms.
            return new ParmsWorkspaceUpdate { accept = FlowRequests(workspaces, components, baselines, changeSets) };
        }
    }

    /// <summary>
    /// Replaces components of workspaces with baselines or with the components of other workspaces.
    /// </summary>
    public class WorkspaceUpdateByReplaceComponentOperation : WorkspaceUpdateOperation
    {
        private readonly List<ParmsWorkspaceComponentReplaceWithBaseline> withBaselines;
        private readonly List<ParmsWorkspaceReplaceWithWorkspace> withWorkspaces;

        public WorkspaceUpdateByReplaceComponentOperation(List<ParmsWorkspaceComponentReplaceWithBaseline> withBaselines, List<ParmsWorkspaceReplaceWithWorkspace> withWorkspaces)
        {
            this.withBaselines = withBaselines ?? new List<ParmsWorkspaceComponentReplaceWithBaseline>();
            this.withWorkspaces = withWorkspaces ?? new List<ParmsWorkspaceReplaceWithWorkspace>();
        }

        protected override String Sandbox()
        {
            // Replacement requests carry no artifacts to name a sandbox, so the current copy file
            // area is used.
            return SyncCache.Instance.GetCopyFileArea();
        }

        protected override ParmsWorkspaceUpdate GetUpdate()
        {
            // Baseline and workspace replacements go in one update.
            return new ParmsWorkspaceUpdate { replaceWithBaselines = withBaselines.ToArray(), replaceWithWorkspaces = withWorkspaces.ToArray() };
        }
    }

    /// <summary>
    /// Replaces workspaces with snapshots, or (latest) with their flow targets.
    /// </summary>
    public class WorkspaceUpdateByReplaceWorkspaceOperation : WorkspaceUpdateOperation
    {
        private readonly List<WorkpaceToReplaceArtifact> targets;

        public WorkspaceUpdateByReplaceWorkspaceOperation(List<WorkpaceToReplaceArtifact> targets)
        {
            this.targets = targets ?? new List<WorkpaceToReplaceArtifact>();
        }

        protected override String Sandbox()
        {
            // Only the targets' workspace artifacts can name the sandbox.
            return Sandbox(targets.Where(t => t != null).Select(t => (PendingChangesArtifact)t.workspaceArtifact));
        }

        protected override ParmsWorkspaceUpdate GetUpdate()
        {
            // Targets without a workspace artifact are skipped. A target with no snapshot sends a
            // null snapshot id, along with its latest flag.
            return new ParmsWorkspaceUpdate
            {
                replaceWorkspaces = targets.Where(t => t != null && t.workspaceArtifact != null).Select(t => new ParmsReplaceWorkspace
                {
                    workspace = Workspace(t.workspaceArtifact.contextWorkspace),
                    snapshotItemId = t.snapshot == null ? null : t.snapshot.ItemId,
                    latest = t.latest
                }).ToArray()
            };
        }
    }

    /// <summary>
    /// Replaces the flow targets of workspaces (all of their components) or of components with
    /// what the workspaces hold.
    /// </summary>
    public class WorkspaceUpdateByReplaceInFlowTargetOperation : WorkspaceUpdateOperation
    {
        private readonly List<WorkspaceWrapper> workspaces;
        private readonly List<ComponentWrapper> components;

        public WorkspaceUpdateByReplaceInFlowTargetOperation(List<WorkspaceWrapper> workspaces, List<ComponentWrapper> components)
        {
            this.workspaces = workspaces ?? new List<WorkspaceWrapper>();
            this.components = components ?? new List<ComponentWrapper>();
        }

        protected override String Sandbox()
        {
            // Wrappers carry no cfa, so the current copy file area is used.
            return SyncCache.Instance.GetCopyFileArea();
        }

        protected override ParmsWorkspaceUpdate GetUpdate()
        {
            List<ParmsFlowRequest> requests = new List<ParmsFlowRequest>();
            foreach (WorkspaceWrapper workspace in workspaces.Where(w => w != null))
            {
                // Components come from the wrapper's sync DTO. A wrapper without a
                // WorkspaceSyncDTO, or one whose DTO has no components, sends an empty component
                // list.
                WorkspaceSyncDTO sync = workspace.DescribingDTO as WorkspaceSyncDTO;
                requests.Add(new ParmsFlowRequest
                {
                    workspace = Workspace(workspace.RepositoryURL, workspace.ItemId),
                    componentItemIds = sync == null || sync.Components == null ? new String[0] : sync.Components.Select(c => c.ComponentItemId).ToArray()
                });
            }
            // Components are grouped by repository URL and workspace id, with one request per
            // workspace. A workspace selected both as a wrapper and through its components gets
            // two requests.
            foreach (IGrouping<String, ComponentWrapper> byWorkspace in components.Where(c => c != null).GroupBy(c => c.RepositoryURL + "|" + c.WorkspaceId))
            {
                ComponentWrapper first = byWorkspace.First();
                requests.Add(new ParmsFlowRequest
                {
                    workspace = Workspace(first.RepositoryURL, first.WorkspaceId),
                    componentItemIds = byWorkspace.Select(c => c.ComponentId).Distinct().ToArray()
                });
            }
            return new ParmsWorkspaceUpdate { replaceInFlowTarget = requests.ToArray() };
        }
    }

    /// <summary>
    /// Resumes suspended change sets into their workspaces and the sandbox.
    /// </summary>
    public class ResumeOperation : WorkspaceUpdateOperation
    {
        private readonly List<ChangeSetArtifact> changeSets;

        public bool flagActiveChangeSetsOverlap = false;

        public ResumeOperation(List<ChangeSetArtifact> changeSets)
        {
            this.changeSets = changeSets ?? new List<ChangeSetArtifact>();
        }

        /// <summary>
        /// "continue" or "cancel" when active change sets overlap the ones to resume.
        /// </summary>
        public String ActiveChangeSetsOverlapDirection
        {
            // The value is stored in the shared workspace update handler, so GetParms sends it
            // with the other answers. It starts as CANCEL.
            get { return WorkspaceUpdateDilemmaHandler.activeChangeSetsOverlapDirection; }
            set { WorkspaceUpdateDilemmaHandler.activeChangeSetsOverlapDirection = value; }
        }

        protected override String Sandbox()
        {
            return Sandbox(changeSets);
        }

        protected override ParmsWorkspaceUpdate GetUpdate()
        {
            // Change sets are sent grouped by workspace and component.
            return new ParmsWorkspaceUpdate { resume = ByComponent(changeSets) };
        }
    }

    /// <summary>
    /// Base of the operations on change sets of workspaces that also touch the sandbox.
    /// </summary>
    public abstract class ChangeSetsOperation : PendingChangesOperation
    {
        protected readonly List<ChangeSetArtifact> changeSets;

        protected ChangeSetsOperation(List<ChangeSetArtifact> changeSets)
        {
            this.changeSets = changeSets ?? new List<ChangeSetArtifact>();
        }

        /// <summary>
        /// The change sets are grouped by component and sent with the pending changes, out-of-sync
        /// and sandbox update answers. Each subclass sends this to its own daemon call.
        /// </summary>
        internal ParmsChangeSetsOperation GetParms()
        {
            return new ParmsChangeSetsOperation
            {
                changeSets = ByComponent(changeSets),
                pendingChangesDilemmaHandler = PendingChangesDilemma.Instruction,
                outOfSyncInstructions = OutOfSyncDilemma.Instruction,
                sandboxUpdateDilemmaHandler = SandboxUpdateDilemma.Instruction
            };
        }

        protected String Sandbox()
        {
            // The sandbox is that of the first change set that names one.
            return Sandbox(changeSets);
        }
    }

    /// <summary>
    /// Suspends change sets: takes them out of their workspaces and their changes out of the
    /// sandbox, keeping them to be resumed.
    /// </summary>
    public class SuspendOperation : ChangeSetsOperation
    {
        public SuspendOperation(List<ChangeSetArtifact> changeSets)
            : base(changeSets)
        {
        }

        public SuspendResultDTO Result { get; set; }

        public override bool Run(IProgressMonitor monitor)
        {
            ParmsChangeSetsOperation parms = GetParms();
            String sandbox = Sandbox();
            Result = Call(monitor, m => FilesystemClient.DefaultInstance.Suspend(sandbox, parms, m));
            // Run succeeds only when the result names no out-of-sync shares and no configurations
            // with changes that are not checked in. A null result counts as failure. Cancelled is
            // not read here.
            return Result != null && Result.OutOfSyncShares == null && Result.ConfigurationsWithUnCheckedInChanges == null;
        }
    }

    /// <summary>
    /// Discards suspended change sets: they are no longer kept to be resumed.
    /// </summary>
    public class DiscardSuspendedChangeSetOperation : ChangeSetsOperation
    {
        public DiscardSuspendedChangeSetOperation(List<ChangeSetArtifact> changeSets)
            : base(changeSets)
        {
        }

        public DiscardResultDTO Result { get; set; }

        public override bool Run(IProgressMonitor monitor)
        {
            ParmsChangeSetsOperation parms = GetParms();
            String sandbox = Sandbox();
            Result = Call(monitor, m => FilesystemClient.DefaultInstance.Discard(sandbox, parms, m));
            // This uses the same success rule as SuspendOperation.
            return Result != null && Result.OutOfSyncShares == null && Result.ConfigurationsWithUnCheckedInChanges == null;
        }
    }

    /// <summary>
    /// Discards change sets of a workspace: takes them and their changes out of it and of the
    /// sandbox.
    /// </summary>
    public class DiscardOperation : PendingChangesOperation
    {
        private readonly String repositoryUrl;
        private readonly String workspaceItemId;
        private readonly String[] changeSetItemIds;

        /// <summary>
        /// The operation works on ids of one workspace, not on artifacts, so no component id is
        /// known.
        /// </summary>
        public DiscardOperation(String repositoryUrl, String workspaceItemId, String[] changeSetItemIds)
        {
            this.repositoryUrl = repositoryUrl;
            this.workspaceItemId = workspaceItemId;
            this.changeSetItemIds = changeSetItemIds ?? new String[0];
        }

        public DiscardResultDTO Result { get; set; }

        public override bool Run(IProgressMonitor monitor)
        {
            // There is one entry for the whole workspace, and its componentItemId is left unset.
            ParmsChangeSetsOperation parms = new ParmsChangeSetsOperation
            {
                changeSets = new[] { new ParmsWorkspaceChangeSets { workspace = Workspace(repositoryUrl, workspaceItemId), changeSetItemIds = changeSetItemIds } },
                pendingChangesDilemmaHandler = PendingChangesDilemma.Instruction,
                outOfSyncInstructions = OutOfSyncDilemma.Instruction,
                sandboxUpdateDilemmaHandler = SandboxUpdateDilemma.Instruction
            };
            // No artifact names a sandbox here, so the current copy file area is used.
            String sandbox = SyncCache.Instance.GetCopyFileArea();
            Result = Call(monitor, m => FilesystemClient.DefaultInstance.Discard(sandbox, parms, m));
            return Result != null && Result.OutOfSyncShares == null && Result.ConfigurationsWithUnCheckedInChanges == null;
        }
    }

    /// <summary>
    /// Completes change sets: no more changes can be checked in to them.
    /// </summary>
    public class CompleteOperation : ChangeSetsOperation
    {
        public CompleteOperation(List<ChangeSetArtifact> changeSets)
            : base(changeSets)
        {
        }

        public override bool Run(IProgressMonitor monitor)
        {
            ParmsChangeSetsOperation parms = GetParms();
            String sandbox = Sandbox();
            // Run returns true once the call returns; the call gives no result to check.
            return Call(monitor, m => { FilesystemClient.DefaultInstance.Complete(sandbox, parms, m); return true; });
        }
    }

    /// <summary>
    /// Makes the change set the current one of its component: changes are checked in to it.
    /// </summary>
    public class SetCurrentChangeSetOperation : ChangeSetsOperation
    {
        /// <summary>
        /// The one change set is wrapped in a list so the base can group it like any other.
        /// </summary>
        public SetCurrentChangeSetOperation(ChangeSetArtifact changeSet)
            : base(new List<ChangeSetArtifact> { changeSet })
        {
        }

        public override bool Run(IProgressMonitor monitor)
        {
            ParmsChangeSetsOperation parms = GetParms();
            String sandbox = Sandbox();
            return Call(monitor, m => { FilesystemClient.DefaultInstance.SetCurrentChangeSet(sandbox, parms, m); return true; });
        }
    }

    /// <summary>
    /// Moves changes of one change set to another (the one clicked, or a new one).
    /// </summary>
    public class RelocateOperation : PendingChangesOperation
    {
        private readonly String cfa;
        private readonly String repositoryUrl;
        private readonly String workspaceItemId;
        private readonly List<ChangeArtifact> changes;
        private readonly ChangeSetSyncDTO target;

        public RelocateOperation(String cfa, String repositoryUrl, String workspaceItemId, List<ChangeArtifact> changes, ChangeSetSyncDTO target)
        {
            this.cfa = cfa;
            this.repositoryUrl = repositoryUrl;
            this.workspaceItemId = workspaceItemId;
            this.changes = changes ?? new List<ChangeArtifact>();
            this.target = target;
        }

        public override bool Run(IProgressMonitor monitor)
        {
            // The component and source change set come from the first non-null change, and every
            // listed change is sent under them. With no non-null change, nothing is sent and Run
            // returns true.
            ChangeArtifact first = changes.FirstOrDefault(c => c != null);
            if (first == null)
            {
                return true;
            }
            // targetChangeSetItemId is null when no target is given, which is the case of a new
            // change set. Versionable ids are made distinct.
            ParmsRelocateChanges parms = new ParmsRelocateChanges
            {
                workspace = Workspace(repositoryUrl, workspaceItemId),
                componentItemId = first.changeSetArtifact.componentArtifact.component.ComponentItemId,
                sourceChangeSetItemId = first.changeSetArtifact.changeSet.ChangeSetItemId,
                targetChangeSetItemId = target == null ? null : target.ChangeSetItemId,
                versionableItemIds = changes.Where(c => c != null).Select(c => c.change.VersionableItemId).Distinct().ToArray()
            };
            // The request goes to the cfa the caller gave, not to one found from the artifacts.
            return Call(monitor, m => { FilesystemClient.DefaultInstance.Relocate(cfa, parms, m); return true; });
        }
    }

    /// <summary>
    /// Undoes local changes that are not checked in.
    /// </summary>
    public class UndoLocalChangesOperation : PendingChangesOperation
    {
        private readonly List<LocalChangeArtifact> localChanges;

        public UndoLocalChangesOperation(List<LocalChangeArtifact> localChanges)
        {
            this.localChanges = localChanges ?? new List<LocalChangeArtifact>();
        }

        public UndoLocalChangesResultDTO Result { get; set; }

        public override bool Run(IProgressMonitor monitor)
        {
            // The sandbox is picked first because each request also carries it as sandboxPath.
            String sandbox = Sandbox(localChanges);
            // Local changes are grouped by workspace id and component id. Example: three local
            // changes in workspace W, two in component A and one in B, give two requests. Each
            // request holds the distinct target item ids of its changes.
            ParmsUndoLocalChanges parms = new ParmsUndoLocalChanges
            {
                undoRequests = localChanges.Where(l => l != null)
                    .GroupBy(l => l.componentArtifact.workspaceArtifact.contextWorkspace.WorkspaceItemId + "|" + l.componentArtifact.component.ComponentItemId)
                    .Select(g => new ParmsUndoLocalChangesRequest
                    {
                        sandboxPath = sandbox,
                        workspace = Workspace(g.First().componentArtifact),
                        componentItemId = g.First().componentArtifact.component.ComponentItemId,
                        versionableItemIds = g.Select(l => l.localChange.TargetVersionableItemId).Distinct().ToArray()
                    }).ToArray(),
                outOfSyncInstructions = OutOfSyncDilemma.Instruction,
                sandboxUpdateDilemmaHandler = SandboxUpdateDilemma.Instruction
            };
            Result = Call(monitor, m => FilesystemClient.DefaultInstance.UndoLocalChanges(sandbox, parms, m));
            // Run is false when there is no result, when the undo was cancelled, or when shares
            // are out of sync.
            return Result != null && !Result.Cancelled && Result.OutOfSyncShares == null;
        }
    }

    /// <summary>
    /// Undoes changes that are checked in to change sets (of one workspace).
    /// </summary>
    public class UndoCheckedInChangesOperation : PendingChangesOperation
    {
        private readonly List<ChangeArtifact> changes;

        public UndoCheckedInChangesOperation(List<ChangeArtifact> changes)
        {
            this.changes = changes ?? new List<ChangeArtifact>();
        }

        public UndoCheckedInChangesResultDTO Result { get; set; }

        public override bool Run(IProgressMonitor monitor)
        {
            // The workspace of the whole request comes from the first change. With no non-null
            // change, nothing is sent and Run returns true.
            ChangeArtifact first = changes.FirstOrDefault(c => c != null);
            if (first == null)
            {
                return true;
            }
            // Changes are grouped by change set id, each group with its distinct versionable ids.
            // Changes of several change sets go in one request under that one workspace.
            ParmsUndoCheckedInChanges parms = new ParmsUndoCheckedInChanges
            {
                workspace = Workspace(first.changeSetArtifact.componentArtifact),
                changesToUndo = changes.Where(c => c != null).GroupBy(c => c.changeSetArtifact.changeSet.ChangeSetItemId)
                    .Select(g => new ParmsUndoChanges { changeSetItemId = g.Key, versionableItemIds = g.Select(c => c.change.VersionableItemId).Distinct().ToArray() }).ToArray(),
                outOfSyncInstructions = OutOfSyncDilemma.Instruction,
                sandboxUpdateDilemmaHandler = SandboxUpdateDilemma.Instruction
            };
            String sandbox = Sandbox(changes);
            Result = Call(monitor, m => FilesystemClient.DefaultInstance.UndoCheckedInChanges(sandbox, parms, m));
            // The success rule is the same as for UndoLocalChangesOperation.
            return Result != null && !Result.Cancelled && Result.OutOfSyncShares == null;
        }
    }

    /// <summary>
    /// Makes baselines of components, with a name and a description.
    /// </summary>
    public class CreateBaselineOperation : PendingChangesOperation
    {
        private readonly List<ComponentArtifact> components;
        private readonly String name;
        private readonly String description;

        public CreateBaselineOperation(List<ComponentArtifact> components, String name, String description)
        {
            this.components = components ?? new List<ComponentArtifact>();
            this.name = name;
            this.description = description;
        }

        public CreateBaselineResultDTO Result { get; set; }

        public override bool Run(IProgressMonitor monitor)
        {
            // There is one request per non-null component, with no grouping. Every request carries
            // the same name, and the description is sent as its comment.
            ParmsCreateBaselines parms = new ParmsCreateBaselines
            {
                requests = components.Where(c => c != null).Select(c => new ParmsCreateBaselineRequest
                {
                    workspace = Workspace(c),
                    componentItemId = c.component.ComponentItemId,
                    name = name,
                    comment = description
                }).ToArray(),
                pendingChangesDilemmaHandler = PendingChangesDilemma.Instruction,
                outOfSyncInstructions = OutOfSyncDilemma.Instruction,
                createBaselineDilemmaHandler = CreateBaselineDilemma.DefaultInstance,
                sandboxUpdateDilemmaHandler = SandboxUpdateDilemma.Instruction
            };
            // No sandbox is passed to this call.
            Result = Call(monitor, m => FilesystemClient.DefaultInstance.CreateBaselines(parms, m));
            // Besides the shares out of sync and the changes not checked in, configurations with
            // conflicts also make Run false.
            return Result != null && Result.OutOfSyncShares == null && Result.ConfigurationsWithUnCheckedInChanges == null && Result.ConfigurationsWithConflicts == null;
        }
    }

    /// <summary>
    /// Base of the operations that resolve conflicts.
    /// </summary>
    public abstract class ResolveConflictsOperation : PendingChangesOperation
    {
        protected readonly List<ConflictArtifact> conflicts;

        public bool flagMissingRequiredChanges = false;

        protected ResolveConflictsOperation(List<ConflictArtifact> conflicts)
        {
            this.conflicts = conflicts ?? new List<ConflictArtifact>();
            // The answer on missing required changes starts at cancel.
            MissingRequiredChangesDilemmaHandler = CANCEL;
        }

        /// <summary>
        /// "continue" or "cancel" when other conflicts must be resolved together with these.
        /// </summary>
        public String MissingRequiredChangesDilemmaHandler { get; set; }

        /// <summary>
        /// This is virtual, so each subclass adds its own instruction to the same parameters.
        /// </summary>
        internal virtual ParmsResolveConflicts GetParms()
        {
            return new ParmsResolveConflicts
            {
                conflicts = Conflicts(conflicts),
                missingRequiredChangesInstruction = MissingRequiredChangesDilemmaHandler,
                outOfSyncInstructions = OutOfSyncDilemma.Instruction
            };
        }
    }

    /// <summary>
    /// Resolves conflicts by merging them automatically.
    /// </summary>
    public class AutoResolveOperation : ResolveConflictsOperation
    {
        public bool flagMissingStorageMergers = false;

        public AutoResolveOperation(List<ConflictArtifact> conflicts)
            : base(conflicts)
        {
            // Conflicts with no storage merger are refused until generalStorageMergerInstruction
            // is set to CONTINUE.
            MissingStorageMergerDilemmaHandler = new ParmsMissingStorageMergerDilemmaHandler { generalStorageMergerInstruction = CANCEL };
        }

        public ParmsMissingStorageMergerDilemmaHandler MissingStorageMergerDilemmaHandler { get; private set; }

        public ResolveAutoMergeResultDTO Result { get; set; }

        internal override ParmsResolveConflicts GetParms()
        {
            ParmsResolveConflicts parms = base.GetParms();
            parms.missingStorageMergerDilemmaHandler = MissingStorageMergerDilemmaHandler;
            return parms;
        }

        public override bool Run(IProgressMonitor monitor)
        {
            ParmsResolveConflicts parms = GetParms();
            String sandbox = Sandbox(conflicts);
            Result = Call(monitor, m => FilesystemClient.DefaultInstance.AutoResolve(sandbox, parms, m));
            // Any missing required changes or missing storage mergers make Run false, as do shares
            // out of sync.
            return Result != null && Result.OutOfSyncShares == null && Result.MissingRequiredChanges == null && Result.MissingStorageMergers == null;
        }
    }

    /// <summary>
    /// Resolves conflicts as merged: the content the sandbox has is kept.
    /// </summary>
    public class ResolveAsMergedOperation : ResolveConflictsOperation
    {
        public ResolveAsMergedOperation(List<ConflictArtifact> conflicts)
            : base(conflicts)
        {
            // Content not merged yet is refused until the caller sets CONTINUE.
            UnmergedChangesDilemmaHandler = CANCEL;
        }

        /// <summary>
        /// "continue" or "cancel" when some of the conflicts have content not merged yet.
        /// </summary>
        public String UnmergedChangesDilemmaHandler { get; set; }

        public ResolveAsMergedResultDTO Result { get; set; }

        internal override ParmsResolveConflicts GetParms()
        {
            ParmsResolveConflicts parms = base.GetParms();
            parms.unmergedChangesInstruction = UnmergedChangesDilemmaHandler;
            return parms;
        }

        public override bool Run(IProgressMonitor monitor)
        {
            ParmsResolveConflicts parms = GetParms();
            String sandbox = Sandbox(conflicts);
            Result = Call(monitor, m => FilesystemClient.DefaultInstance.ResolveAsMerged(sandbox, parms, m));
            // Unmerged changes, missing required changes or shares out of sync make Run false.
            return Result != null && Result.OutOfSyncShares == null && Result.MissingRequiredChanges == null && Result.UnmergedChanges == null;
        }
    }

    /// <summary>
    /// Finds which conflicts need a parent folder to be resolved with the proposed versions;
    /// Conflicts holds the request for ResolveWithProposedOperation.
    /// </summary>
    public class EvaluateResolveWithProposedOperation : ResolveConflictsOperation
    {
        /// <summary>
        /// Everything is worked out here, once: the sandbox, the first conflict's repository and
        /// workspace, and the request that ResolveWithProposedOperation will send. Conflicts
        /// therefore does not follow later answers or changes.
        /// </summary>
        public EvaluateResolveWithProposedOperation(List<ConflictArtifact> conflicts)
            : base(conflicts)
        {
            ConflictArtifact first = this.conflicts.FirstOrDefault(c => c != null);
            Cfa = Sandbox(this.conflicts);
            if (first != null)
            {
                RepositoryUrl = first.componentArtifact.workspaceArtifact.contextWorkspace.RepositoryUrl;
                WorkspaceId = first.componentArtifact.workspaceArtifact.contextWorkspace.WorkspaceItemId;
            }
            // One workspace, that of the first conflict, is used for all conflicts; it is null
            // when there is none. Each entry names a component and a versionable.
            Conflicts = new ParmsResolveWithProposed
            {
                workspace = first == null ? null : Workspace(first.componentArtifact),
                conflictsToResolve = this.conflicts.Where(c => c != null).Select(c => new ParmsConflictsToResolveWithProposed
                {
                    componentItemId = c.componentArtifact.component.ComponentItemId,
                    versionableItemId = c.conflict.VersionableItemId
                }).ToArray()
            };
        }

        public String Cfa { get; private set; }

        public String RepositoryUrl { get; private set; }

        public String WorkspaceId { get; private set; }

        public ParmsResolveWithProposed Conflicts { get; private set; }

        public ResolveWithProposedEvaluationDTO Result { get; set; }

        /// <summary>
        /// The evaluation is sent the base resolve parameters (conflicts, missing required changes
        /// and out-of-sync answers), not Conflicts. Any non-null result counts as success.
        /// </summary>
        public override bool Run(IProgressMonitor monitor)
        {
            ParmsResolveConflicts parms = GetParms();
            Result = Call(monitor, m => FilesystemClient.DefaultInstance.EvaluateResolveWithProposed(Cfa, parms, m));
            return Result != null;
        }
    }

    /// <summary>
    /// Resolves conflicts with the proposed versions (moved or renamed where the request says).
    /// </summary>
    public class ResolveWithProposedOperation : PendingChangesOperation
    {
        private readonly ParmsResolveWithProposed parms;
        private readonly String cfa;

        public bool flagMissingRequiredChanges = false;

        public ResolveWithProposedOperation(ParmsResolveWithProposed parms, String cfa)
        {
            this.parms = parms;
            this.cfa = cfa;
            // The answer on missing required changes starts at cancel, as in
            // ResolveConflictsOperation.
            MissingRequiredChangesDilemmaHandler = CANCEL;
        }

        public String MissingRequiredChangesDilemmaHandler { get; set; }

        public ResolveWithProposedResultDTO Result { get; set; }

        public override bool Run(IProgressMonitor monitor)
        {
            // The answers are written into the request object the caller passed, so sending the
            // same object again carries the latest answers.
            parms.missingRequiredChangesInstruction = MissingRequiredChangesDilemmaHandler;
            parms.outOfSyncInstructions = OutOfSyncDilemma.Instruction;
            Result = Call(monitor, m => FilesystemClient.DefaultInstance.ResolveWithProposed(cfa, parms, m));
            // Run is false when shares are out of sync or required changes are missing.
            return Result != null && Result.OutOfSyncShares == null && Result.MissingRequiredChanges == null;
        }
    }

    /// <summary>
    /// Merges pending patches into the sandbox.
    /// </summary>
    public class MergePatchOperation : PendingChangesOperation
    {
        private readonly List<PatchArtifact> patches;

        public MergePatchOperation(List<PatchArtifact> patches)
        {
            this.patches = patches ?? new List<PatchArtifact>();
        }

        public MergePatchDTO Result { get; set; }

        public override bool Run(IProgressMonitor monitor)
        {
            // The ids sent are the distinct change set ids of the non-null patches.
            ParmsMergePatch parms = new ParmsMergePatch { pendingPatchIds = patches.Where(p => p != null).Select(p => p.patch.ChangeSetItemId).Distinct().ToArray() };
            String sandbox = Sandbox(patches);
            Result = Call(monitor, m => FilesystemClient.DefaultInstance.MergePatches(sandbox, parms, m));
            // Any non-null result counts as success.
            return Result != null;
        }
    }

    /// <summary>
    /// Sets the comment of change sets.
    /// </summary>
    public class EditChangeSetCommentOperation : AbstractOperation
    {
        private readonly String repositoryUrl;
        private readonly String[] changeSetItemIds;
        private readonly String comment;

        public EditChangeSetCommentOperation(String repositoryUrl, String[] changeSetItemIds, String comment)
        {
            this.repositoryUrl = repositoryUrl;
            this.changeSetItemIds = changeSetItemIds ?? new String[0];
            this.comment = comment;
        }

        public override bool Run(IProgressMonitor monitor)
        {
            // There is one entry per change set id, all with the same comment, and all go in one
            // call with no sandbox. An empty id list still makes the call, with an empty array.
            FilesystemClient.DefaultInstance.SetChangeSetComment(changeSetItemIds.Select(id => new ParmsSetChangeSetComment
            {
                changeSet = new ParmsChangeSet { repositoryUrl = repositoryUrl, changeSetItemId = id },
                comment = comment
            }).ToArray(), monitor);
            return true;
        }
    }

    /// <summary>
    /// Unloads components of a workspace from the sandbox (deleting their files when asked).
    /// </summary>
    public class UnloadComponentsOperation : AbstractOperation
    {
        private readonly String cfa;
        private readonly WorkspaceWrapper workspace;
        private readonly String[] componentItemIds;
        private readonly bool deleteContent;

        public UnloadComponentsOperation(String cfa, WorkspaceWrapper workspace, String[] componentItemIds, bool deleteContent)
        {
            this.cfa = cfa;
            this.workspace = workspace;
            // The component ids are kept as given, null included.
            this.componentItemIds = componentItemIds;
            this.deleteContent = deleteContent;
        }

        public override bool Run(IProgressMonitor monitor)
        {
            // The repository object is found by the workspace's URL and passed with the sandbox
            // and the workspace id.
            ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(workspace.RepositoryURL);
            FilesystemClient.DefaultInstance.UnloadComponents(cfa, repository, workspace.ItemId, componentItemIds, deleteContent, monitor);
            return true;
        }
    }

    /// <summary>
    /// Releases locks on files of streams; listeners hear of each released file on the
    /// dispatcher's thread.
    /// </summary>
    public class UnlockLocksOperation : AbstractOperation
    {
        private readonly Dispatcher dispatcher;
        private readonly List<LockWrapper> locks;

        public UnlockLocksOperation(Dispatcher dispatcher, List<LockWrapper> locks)
        {
            this.dispatcher = dispatcher;
            this.locks = locks ?? new List<LockWrapper>();
        }

        public override bool Run(IProgressMonitor monitor)
        {
            // The key joins repository URL, stream id and component id. Example: locks on two
            // files of component A and one of B in stream S give two parts and two requests.
            List<IGrouping<String, LockWrapper>> parts = locks.Where(l => l != null).GroupBy(l => l.RepositoryURL + "|" + l.StreamItemId + "|" + l.ComponentItemId).ToList();
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, Math.Max(parts.Count, 1));
            try
            {
                List<ResourceUnlockEventArgs.ResourceData> unlocked = new List<ResourceUnlockEventArgs.ResourceData>();
                foreach (IGrouping<String, LockWrapper> part in parts)
                {
                    LockWrapper first = part.First();
                    // This stream wrapper is built only so that LockParts.Service can find the
                    // repository's REST service.
                    WorkspaceWrapper stream = new WorkspaceWrapper(first.RepositoryURL, first.StreamItemId, first.StreamItemId, null, null, true);
                    // Duplicate file ids within a part are sent and reported once.
                    String[] files = part.Select(l => l.FileItemId).Distinct().ToArray();
                    // Each part is one request. A request that throws ends Run before the event is
                    // raised, so listeners hear of none of the parts.
                    LockParts.Service(stream).postUnlockResources(first.StreamItemId, first.ComponentItemId, files, new SubProgressMonitor(monitor, 1));
                    unlocked.AddRange(files.Select(id => new ResourceUnlockEventArgs.ResourceData(first.RepositoryURL, id, first.ComponentItemId, first.StreamItemId)));
                }
                if (unlocked.Count > 0)
                {
                    Action raise = () => ScmEventMediator.DefaultInstance.OnResourceUnlocked(null, new ResourceUnlockEventArgs(unlocked));
                    if (dispatcher != null)
                    {
                        // BeginInvoke queues the event and returns at once, so listeners may run
                        // after Run has returned.
                        dispatcher.BeginInvoke(raise);
                    }
                    else
                    {
                        raise();
                    }
                }
                // Run returns true whenever no request throws.
                return true;
            }
            finally
            {
                monitor.Done();
            }
        }
    }

    /// <summary>
    /// Makes a snapshot of a workspace, leaving out the components the user chose.
    /// </summary>
    public class CreateSnapshotOperation : AbstractOperation
    {
        private readonly WorkspaceWrapper workspace;
        private readonly String[] excludedComponentItemIds;
        private readonly String name;
        private readonly String description;

        public CreateSnapshotOperation(WorkspaceWrapper workspace, String[] excludedComponentItemIds, String name, String description)
        {
            this.workspace = workspace;
            this.excludedComponentItemIds = excludedComponentItemIds;
            this.name = name;
            this.description = description;
        }

        public CreateBaselineSetResultDTO Result { get; set; }

        public override bool Run(IProgressMonitor monitor)
        {
            ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(workspace.RepositoryURL);
            // The snapshot is made in the workspace's repository, with no sandbox involved.
            Result = FilesystemClient.DefaultInstance.CreateSnapshot(repository, new ParmsCreateSnapshot
            {
                workspace = new ParmsWorkspace { repositoryUrl = workspace.RepositoryURL, workspaceItemId = workspace.ItemId },
                name = name,
                description = description,
                excludedComponentItemIds = excludedComponentItemIds
            }, monitor);
            // A null result makes Run false.
            return Result != null;
        }
    }

    /// <summary>
    /// Deletes a snapshot from its repository. Run returns true once the call returns.
    /// </summary>
    public class DeleteSnapshotOperation : AbstractOperation
    {
        private readonly SnapshotWrapper snapshot;

        public DeleteSnapshotOperation(SnapshotWrapper snapshot)
        {
            this.snapshot = snapshot;
        }

        public override bool Run(IProgressMonitor monitor)
        {
            ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(snapshot.RepositoryURL);
            FilesystemClient.DefaultInstance.DeleteSnapshot(repository, snapshot.ItemId, monitor);
            return true;
        }
    }

    /// <summary>
    /// Makes a snapshot one of another workspace or stream; Result is that workspace.
    /// </summary>
    public class PromoteSnapshotOperation : AbstractOperation
    {
        private readonly SnapshotWrapper snapshot;
        private readonly Workspace workspace;

        public PromoteSnapshotOperation(SnapshotWrapper snapshot, Workspace workspace)
        {
            this.snapshot = snapshot;
            this.workspace = workspace;
        }

        public Workspace Result { get; set; }

        public override bool Run(IProgressMonitor monitor)
        {
            ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(snapshot.RepositoryURL);
            // Result is the workspace the repository returns for the promotion; a null result
            // makes Run false.
            Result = FilesystemClient.DefaultInstance.PromoteSnapshot(repository, snapshot.ItemId, workspace.ItemId, monitor);
            return Result != null;
        }
    }
}
