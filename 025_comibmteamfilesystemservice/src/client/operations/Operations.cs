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

        public static void OpenOnChangeAndLocal(String repositoryUrl, String sandbox, String itemId, String stateId, String localPath, IProgressMonitor monitor)
        {
            OpenOnChangeAndLocal(repositoryUrl, sandbox, itemId, stateId, localPath, "file", monitor);
        }

        /// <summary>
        /// Opens the merge of the conflict on the versionable.
        /// </summary>
        public static void ToMerge(String sandbox, String versionableItemId, IProgressMonitor monitor)
        {
            FilesystemClient.DefaultInstance.ShowMerge(sandbox, versionableItemId, monitor);
        }
    }

    internal static class LockParts
    {
        /// <summary>
        /// The shared resources by stream and component: each resource in each stream.
        /// </summary>
        internal static IEnumerable<Tuple<WorkspaceWrapper, String, String[]>> Group(ResourcePropertiesDTO[] resources, WorkspaceWrapper[] streams)
        {
            foreach (WorkspaceWrapper stream in streams)
            {
                foreach (IGrouping<String, ResourcePropertiesDTO> component in resources.Where(r => r.Shared && r.Share != null && !String.IsNullOrEmpty(r.ItemId)).GroupBy(r => r.Share.ComponentItemId))
                {
                    yield return Tuple.Create(stream, component.Key, component.Select(r => r.ItemId).ToArray());
                }
            }
        }

        internal static IScmRestService Service(WorkspaceWrapper stream)
        {
            ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(stream.RepositoryURL);
            if (repository == null)
            {
                throw new com.ibm.team.repository.common.exception.UnknownRepositoryException(stream.RepositoryURL, TeamRepositoryClient.DefaultInstance.GetTeamRepositories());
            }
            return RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository).GetModeledRestServiceInterface<IScmRestService>();
        }
    }

    /// <summary>
    /// Locks sandbox files in streams, so that nobody else delivers changes to them there.
    /// </summary>
    public class LockResourcesOperation
    {
        public static void Run(ResourcePropertiesDTO[] resources, WorkspaceWrapper[] streams, IProgressMonitor monitor)
        {
            List<Tuple<WorkspaceWrapper, String, String[]>> parts = LockParts.Group(resources, streams).ToList();
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, Math.Max(parts.Count, 1));
            try
            {
                foreach (Tuple<WorkspaceWrapper, String, String[]> part in parts)
                {
                    LockParts.Service(part.Item1).postLockResources(part.Item1.ItemId, part.Item2, part.Item3, new SubProgressMonitor(monitor, 1));
                }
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
    public class UnlockResourcesOperation
    {
        public static UnlockResourcesResultDTO Run(Dispatcher dispatcher, ResourcePropertiesDTO[] resources, WorkspaceWrapper[] streams, IProgressMonitor monitor)
        {
            List<Tuple<WorkspaceWrapper, String, String[]>> parts = LockParts.Group(resources, streams).ToList();
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, Math.Max(parts.Count, 1));
            try
            {
                List<ResourceUnlockEventArgs.ResourceData> unlocked = new List<ResourceUnlockEventArgs.ResourceData>();
                foreach (Tuple<WorkspaceWrapper, String, String[]> part in parts)
                {
                    LockParts.Service(part.Item1).postUnlockResources(part.Item1.ItemId, part.Item2, part.Item3, new SubProgressMonitor(monitor, 1));
                    unlocked.AddRange(part.Item3.Select(id => new ResourceUnlockEventArgs.ResourceData(part.Item1.RepositoryURL, id, part.Item2, part.Item1.ItemId)));
                }
                if (unlocked.Count > 0)
                {
                    Action raise = () => ScmEventMediator.DefaultInstance.OnResourceUnlocked(null, new ResourceUnlockEventArgs(unlocked));
                    if (dispatcher != null)
                    {
                        dispatcher.BeginInvoke(raise);
                    }
                    else
                    {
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
    }
}
