/*
 * These parts of OpenCompareEditor open a local compare or a merge. The rest locks and unlocks
 * files in streams. Both lock and unlock first break their input into parts of (stream, component,
 * file ids) with LockParts.Group. They then send one request per part, in order, to the SCM REST
 * service of the stream's repository, and each request takes one unit of progress. Sandbox
 * resources are paired with every stream the caller passes. Files of the pending changes view are
 * grouped by the stream their component flows to. Unlocking those files hands LockWrappers on to
 * UnlockLocksOperation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.service.rest;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.service.rest;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operations;

namespace com.ibm.team.filesystem.client.operations
{
    /// <summary>
    /// Opens compare and merge editors of sandbox files, by the daemon of their sandbox.
    /// </summary>
    public static partial class OpenCompareEditor
    {
        /// <summary>
        /// Compares the local file (its path below the sandbox) with the state of its item.
        /// </summary>
        public static void OpenOnChangeAndLocal(String repositoryUrl, String sandbox, String itemId, String stateId, String localPath, String versionableItemType, IProgressMonitor monitor)
        {
            // The sandbox is passed twice: as the sandbox whose daemon gets the call, and as
            // sandboxPath, the root that localPath is relative to.
            FilesystemClient.DefaultInstance.ShowLocalChangeCompare(sandbox, new ParmsShowLocalChangeCompare
            {
                repositoryUrl = repositoryUrl,
                sandboxPath = sandbox,
                path = localPath,
                versionableItemType = versionableItemType,
                itemId = itemId,
                stateId = stateId
            }, monitor);
        }

        /// <summary>
        /// This is the same compare with the item type fixed to "file". The pending changes view
        /// uses it for local changes.
        /// </summary>
        public static void OpenOnChangeAndLocal(String repositoryUrl, String sandbox, String itemId, String stateId, String localPath, IProgressMonitor monitor)
        {
            OpenOnChangeAndLocal(repositoryUrl, sandbox, itemId, stateId, localPath, "file", monitor);
        }

        /// <summary>
        /// Opens the merge of the conflict on the versionable.
        /// </summary>
        public static void ToMerge(String sandbox, String versionableItemId, IProgressMonitor monitor)
        {
            // The conflict is named only by its versionable's item id within the sandbox.
            FilesystemClient.DefaultInstance.ShowMerge(sandbox, versionableItemId, monitor);
        }
    }

    /// <summary>
    /// These helpers are shared by the lock and unlock operations. They split the input into parts
    /// of one stream, one component and its file ids, and they find the REST service of a stream's
    /// repository.
    /// </summary>
    internal static class LockParts
    {
        /// <summary>
        /// The shared resources by stream and component: each resource in each stream.
        /// </summary>
        internal static IEnumerable<Tuple<WorkspaceWrapper, String, String[]>> Group(ResourcePropertiesDTO[] resources, WorkspaceWrapper[] streams)
        {
            // This is a cross product: every stream gets every component group. Two streams and
            // three components give six parts, and each part is sent as its own request.
            foreach (WorkspaceWrapper stream in streams)
            {
                // Only shared resources that have a share and a non-empty item id take part; the
                // others are dropped without notice. Grouping by the share's component id puts all
                // files of one component into one request per stream.
                foreach (IGrouping<String, ResourcePropertiesDTO> component in resources.Where(r => r.Shared && r.Share != null && !String.IsNullOrEmpty(r.ItemId)).GroupBy(r => r.Share.ComponentItemId))
                {
                    // File ids are not made distinct here, so a resource listed twice is sent
                    // twice.
                    yield return Tuple.Create(stream, component.Key, component.Select(r => r.ItemId).ToArray());
                }
            }
        }

        /// <summary>
        /// The service found here works against the stream's repository. Both postLockResources and
        /// postUnlockResources are called on it.
        /// </summary>
        internal static IScmRestService Service(WorkspaceWrapper stream)
        {
            ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(stream.RepositoryURL);
            // A repository URL the client does not know throws UnknownRepositoryException, which
            // lists the known repositories.
            if (repository == null)
            {
                throw new com.ibm.team.repository.common.exception.UnknownRepositoryException(stream.RepositoryURL, TeamRepositoryClient.DefaultInstance.GetTeamRepositories());
            }
            return RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository).GetModeledRestServiceInterface<IScmRestService>();
        }

        /// <summary>
        /// The files of the pending changes view by the stream their component flows to (the
        /// component's flow target, else its workspace) and their component.
        /// </summary>
        internal static IEnumerable<Tuple<WorkspaceWrapper, String, String[]>> Group(IEnumerable<FileItemWrapper> files)
        {
            // Files without a component are skipped. The key is the (repository URL, stream id,
            // component id) tuple from Stream. Tuple compares by value, so all files of one
            // component that flow to one stream land in one part. The WorkspaceWrapper is built
            // only to carry the repository URL and the stream id, for Service and for the request.
            // File ids are made distinct.
            return files.Where(f => f != null && f.ComponentWrapper != null).GroupBy(f => Stream(f.ComponentWrapper))
                .Select(g => Tuple.Create(new WorkspaceWrapper(g.Key.Item1, g.Key.Item2, g.Key.Item2, null, null, true), g.Key.Item3, g.Select(f => f.FileItemId).Distinct().ToArray()));
        }

        private static Tuple<String, String, String> Stream(ComponentWrapper component)
        {
            // The flow target is read only when the component is described by a ComponentSyncDTO.
            // Any other component falls through to its own workspace.
            ComponentSyncDTO sync = component.DescribingDTO as ComponentSyncDTO;
            WorkspaceSyncDTO workspace = component.WorkspaceWrapper == null ? null : component.WorkspaceWrapper.DescribingDTO as WorkspaceSyncDTO;
            if (sync != null && !String.IsNullOrEmpty(sync.TargetWorkspaceItemId))
            {
                // The repository is chosen in this order: the component's target URL, else the
                // workspace's target URL, else the component's own repository. Example: a
                // component that targets a stream, with no target URL on either DTO, is locked in
                // its own repository.
                String repositoryUrl = !String.IsNullOrEmpty(sync.TargetRepositoryUrl) ? sync.TargetRepositoryUrl
                    : workspace != null && !String.IsNullOrEmpty(workspace.TargetRepositoryUrl) ? workspace.TargetRepositoryUrl : component.RepositoryURL;
                return Tuple.Create(repositoryUrl, sync.TargetWorkspaceItemId, component.ComponentId);
            }
            // With no flow target, the lock is taken in the component's own workspace.
            return Tuple.Create(component.RepositoryURL, component.WorkspaceId, component.ComponentId);
        }
    }

    /// <summary>
    /// Locks sandbox files in streams, so that nobody else delivers changes to them there.
    /// </summary>
    public class LockResourcesOperation : AbstractOperation
    {
        /// <summary>
        /// This Run returns nothing. The parts are sent one after another, so if one request
        /// throws, the later parts are not sent.
        /// </summary>
        public static void Run(ResourcePropertiesDTO[] resources, WorkspaceWrapper[] streams, IProgressMonitor monitor)
        {
            List<Tuple<WorkspaceWrapper, String, String[]>> parts = LockParts.Group(resources, streams).ToList();
            // At least one unit of work is begun, so the monitor has a total even when there are
            // no parts.
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, Math.Max(parts.Count, 1));
            try
            {
                foreach (Tuple<WorkspaceWrapper, String, String[]> part in parts)
                {
                    // Each part gets a sub monitor of one unit, so progress rises by one per
                    // stream and component.
                    LockParts.Service(part.Item1).postLockResources(part.Item1.ItemId, part.Item2, part.Item3, new SubProgressMonitor(monitor, 1));
                }
            }
            finally
            {
                // Done runs in finally, so the monitor ends even when a request throws.
                monitor.Done();
            }
        }

        private readonly List<FileItemWrapper> files;

        /// <summary>
        /// Locks the files of the pending changes view in the streams their components flow to.
        /// </summary>
        public LockResourcesOperation(List<FileItemWrapper> files)
        {
            // A null list becomes empty. An empty list makes no parts and sends no request, but
            // Run still returns true.
            this.files = files ?? new List<FileItemWrapper>();
        }

        public override bool Run(IProgressMonitor monitor)
        {
            // Unlike the static Run, this one takes the streams from the files' components, not
            // from the caller.
            List<Tuple<WorkspaceWrapper, String, String[]>> parts = LockParts.Group(files).ToList();
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, Math.Max(parts.Count, 1));
            try
            {
                foreach (Tuple<WorkspaceWrapper, String, String[]> part in parts)
                {
                    LockParts.Service(part.Item1).postLockResources(part.Item1.ItemId, part.Item2, part.Item3, new SubProgressMonitor(monitor, 1));
                }
                // Run returns true whenever no request throws; no result is kept.
                return true;
            }
            finally
            {
                monitor.Done();
            }
        }
    }

    /// <summary>
    /// Releases locks of sandbox files in streams; listeners hear of each released resource on
    /// the dispatcher's thread.
    /// </summary>
    public class UnlockResourcesOperation : AbstractOperation
    {
        /// <summary>
        /// Unlike LockResourcesOperation.Run, this one also reports each released resource to
        /// ScmEventMediator. It returns an empty UnlockResourcesResultDTO.
        /// </summary>
        public static UnlockResourcesResultDTO Run(Dispatcher dispatcher, ResourcePropertiesDTO[] resources, WorkspaceWrapper[] streams, IProgressMonitor monitor)
        {
            List<Tuple<WorkspaceWrapper, String, String[]>> parts = LockParts.Group(resources, streams).ToList();
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, Math.Max(parts.Count, 1));
            try
            {
                // Entries are added only after a part's request returns. If any request throws,
                // Run leaves before the event is raised, so listeners hear of none of the parts.
                List<ResourceUnlockEventArgs.ResourceData> unlocked = new List<ResourceUnlockEventArgs.ResourceData>();
                foreach (Tuple<WorkspaceWrapper, String, String[]> part in parts)
                {
                    LockParts.Service(part.Item1).postUnlockResources(part.Item1.ItemId, part.Item2, part.Item3, new SubProgressMonitor(monitor, 1));
                    // Each entry names the stream's repository, the file, its component and the
                    // stream.
                    unlocked.AddRange(part.Item3.Select(id => new ResourceUnlockEventArgs.ResourceData(part.Item1.RepositoryURL, id, part.Item2, part.Item1.ItemId)));
                }
                // No event is raised when nothing was unlocked, for example when no resource was
                // shared or no stream was given.
                if (unlocked.Count > 0)
                {
                    // The closure captures the list. Nothing changes it after this point, so a
                    // later run on the dispatcher still sees every entry.
                    Action raise = () => ScmEventMediator.DefaultInstance.OnResourceUnlocked(null, new ResourceUnlockEventArgs(unlocked));
                    if (dispatcher != null)
                    {
                        // BeginInvoke queues the event on the dispatcher's thread and returns at
                        // once. Listeners can therefore run after Run has returned and after
                        // monitor.Done.
                        dispatcher.BeginInvoke(raise);
                    }
                    else
                    {
                        // Without a dispatcher, listeners run on the calling thread before Run
                        // returns.
                        raise();
                    }
                }
                return new UnlockResourcesResultDTO();
            }
            finally
            {
                monitor.Done();
            }
        }

        private readonly Dispatcher dispatcher;
        private readonly List<FileItemWrapper> files;

        /// <summary>
        /// Releases the locks of the files of the pending changes view in the streams their
        /// components flow to.
        /// </summary>
        public UnlockResourcesOperation(Dispatcher dispatcher, List<FileItemWrapper> files)
        {
            this.dispatcher = dispatcher;
            this.files = files ?? new List<FileItemWrapper>();
        }

        public override bool Run(IProgressMonitor monitor)
        {
            // Each part's files become LockWrappers, with the third argument null.
            // UnlockLocksOperation groups them again by repository, stream and component, sends
            // the requests and raises the unlock event. Its return value is this operation's
            // result.
            List<LockWrapper> locks = LockParts.Group(files).SelectMany(part => part.Item3.Select(id => new LockWrapper(part.Item1.RepositoryURL, id, null, part.Item2, part.Item1.ItemId))).ToList();
            return new UnlockLocksOperation(dispatcher, locks).Run(monitor);
        }
    }
}
