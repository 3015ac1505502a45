using System;
using System.Collections.Generic;
using com.ibm.team.filesystem.rest.client.locks;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.ui
{
    /// <summary>
    /// The locks on the files of the flow targets of the sandbox's workspaces, as the last refresh
    /// of the pending changes view read them: the tree decorates locked files from it, and the
    /// lock search and the locks-held dialog list them. A lock is known by its file, component
    /// and stream.
    /// </summary>
    public class LockedResourcesCache
    {
        public static readonly LockedResourcesCache Instance = new LockedResourcesCache();

        private readonly Dictionary<LockedResourcesInfoKey, LockedResourcesInfo> locks = new Dictionary<LockedResourcesInfoKey, LockedResourcesInfo>();

        /// <summary>
        /// The key of a lock: its file, component and stream (or workspace) item ids.
        /// </summary>
        public class LockedResourcesInfoKey
        {
            private readonly string key;

            public LockedResourcesInfoKey(string fileId, string componentId, string streamId)
            {
                // The same joining as the locks-held dialog uses for its keys.
                key = fileId + componentId + streamId;
            }

            public LockedResourcesInfoKey(string key)
            {
                this.key = key;
            }

            public override bool Equals(object obj)
            {
                LockedResourcesInfoKey other = obj as LockedResourcesInfoKey;
                return other != null && other.key == key;
            }

            public override int GetHashCode()
            {
                return key == null ? 0 : key.GetHashCode();
            }
        }

        public class LockedResourcesInfo
        {
            public string FileId { get; set; }
            public string FileName { get; set; }
            public string ComponentId { get; set; }
            public string ComponentName { get; set; }
            public string StreamId { get; set; }
            public string StreamName { get; set; }
            public string ContributorId { get; set; }
            public string ContributorName { get; set; }

            /// <summary>
            /// Held by the user; otherwise by another member of the team.
            /// </summary>
            public bool IsUserLock { get; set; }
        }

        /// <summary>
        /// How many locks of the user and of the team are on the files of a component.
        /// </summary>
        public class ComponentLockInfo
        {
            public int UserLocksCount { get; set; }
            public int TeamLocksCount { get; set; }
        }

        /// <summary>
        /// Replaces the cached locks with those read from the daemon; none when lockedResources is
        /// null.
        /// </summary>
        public void Update(LockedResourcesDTO lockedResources, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, 1);
            try
            {
                lock (locks)
                {
                    locks.Clear();
                    if (lockedResources != null && lockedResources.LockedShareables != null)
                    {
                        foreach (LockedShareableDTO dto in lockedResources.LockedShareables)
                        {
                            locks[new LockedResourcesInfoKey(dto.FileItemId, dto.ComponentItemId, dto.StreamItemId)] = new LockedResourcesInfo
                            {
                                FileId = dto.FileItemId,
                                FileName = dto.FileName,
                                ComponentId = dto.ComponentItemId,
                                ComponentName = dto.ComponentName,
                                StreamId = dto.StreamItemId,
                                StreamName = dto.StreamName,
                                ContributorId = dto.ContributorItemId,
                                ContributorName = dto.ContributorName,
                                IsUserLock = dto.UserLock
                            };
                        }
                    }
                }
                monitor.Worked(1);
            }
            finally
            {
                monitor.Done();
            }
        }

        public ICollection<LockedResourcesInfoKey> AllLockedResourcesKeys
        {
            get
            {
                lock (locks)
                {
                    return new List<LockedResourcesInfoKey>(locks.Keys);
                }
            }
        }

        /// <summary>
        /// The lock with the key; null when there is none.
        /// </summary>
        public LockedResourcesInfo GetLockInfo(LockedResourcesInfoKey key)
        {
            LockedResourcesInfo info;
            lock (locks)
            {
                return locks.TryGetValue(key, out info) ? info : null;
            }
        }

        public LockedResourcesInfo GetLockInfo(string fileId, string componentId, string streamId)
        {
            return GetLockInfo(new LockedResourcesInfoKey(fileId, componentId, streamId));
        }

        /// <summary>
        /// The lock with the key that joins its file, component and stream item ids.
        /// </summary>
        public LockedResourcesInfo GetTeamLockInfo(string key)
        {
            return GetLockInfo(new LockedResourcesInfoKey(key));
        }

        /// <summary>
        /// The name of the contributor as the cached locks give it; null when none of them is
        /// held by that contributor.
        /// </summary>
        public string GetContributorName(string contributorId)
        {
            lock (locks)
            {
                foreach (LockedResourcesInfo info in locks.Values)
                {
                    if (info.ContributorId == contributorId)
                    {
                        return info.ContributorName;
                    }
                }
            }
            return null;
        }

        public ComponentLockInfo GetLockInfoForComponent(string componentId)
        {
            ComponentLockInfo result = new ComponentLockInfo();
            lock (locks)
            {
                foreach (LockedResourcesInfo info in locks.Values)
                {
                    if (info.ComponentId == componentId)
                    {
                        if (info.IsUserLock)
                        {
                            result.UserLocksCount++;
                        }
                        else
                        {
                            result.TeamLocksCount++;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The decoration of a locked file: who holds the lock.
        /// </summary>
        public string GetLockDecoration(LockedResourcesInfo info)
        {
            return String.Format(FilesystemUIResources.LockedByDecorator, info.ContributorName);
        }
    }
}
