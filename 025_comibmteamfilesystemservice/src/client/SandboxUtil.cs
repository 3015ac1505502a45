using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// Where sandboxes and their shares are on disk: a sandbox is a folder holding the ".jazz5"
    /// metadata folder, and each top-level folder below it is the root of a share.
    /// </summary>
    public static partial class SandboxUtil
    {
        /// <summary>
        /// The metadata folder that makes a folder a sandbox.
        /// </summary>
        public const String METADATA_FOLDER = ".jazz5";

        public static bool IsAnExistingSandbox(String path)
        {
            return !String.IsNullOrEmpty(path) && Directory.Exists(Path.Combine(path, METADATA_FOLDER));
        }

        /// <summary>
        /// The path itself or the nearest folder above it that is a sandbox; null when none is.
        /// </summary>
        public static String FindExistingSandboxInParentHieracrchy(String path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return null;
            }
            for (DirectoryInfo folder = new DirectoryInfo(Path.GetFullPath(path)); folder != null; folder = folder.Parent)
            {
                if (IsAnExistingSandbox(folder.FullName))
                {
                    return folder.FullName;
                }
            }
            return null;
        }

        /// <summary>
        /// The top-level folders of the sandbox (its shares), the metadata folders left out.
        /// </summary>
        public static IList<String> GetTopLevelFoldersInTheSandbox(String sandbox)
        {
            if (!Directory.Exists(sandbox))
            {
                return new List<String>();
            }
            return Directory.GetDirectories(sandbox).Where(folder => !Path.GetFileName(folder).StartsWith(".", StringComparison.Ordinal)).ToList();
        }

        /// <summary>
        /// The top-level folder of the sandbox that holds the path (the path itself when it is
        /// one); null when the path is in no sandbox or is the sandbox.
        /// </summary>
        public static String GetShareRoot(String path)
        {
            return GetShareRoot2(FindExistingSandboxInParentHieracrchy(path), path, null);
        }

        /// <summary>
        /// As GetShareRoot, in the given sandbox.
        /// </summary>
        public static String GetShareRoot2(String sandbox, String path, IProgressMonitor monitor)
        {
            try
            {
                if (sandbox == null || path == null || !ResilientPath.IsChildOf(Path.GetFullPath(path), sandbox))
                {
                    return null;
                }
                String relative = FilesystemClient.DefaultInstance.GetRelativePath(path, sandbox);
                String first = relative.Split('/')[0];
                return first.Length == 0 ? null : Path.Combine(sandbox, first);
            }
            finally
            {
                if (monitor != null)
                {
                    monitor.Done();
                }
            }
        }

        /// <summary>
        /// Whether the folder is a top-level folder of a sandbox; false (and not top-level) when
        /// the path is in no sandbox.
        /// </summary>
        public static bool IsTopLevelFolder(String path, out bool isTopLevelFolder)
        {
            isTopLevelFolder = false;
            String sandbox = FindExistingSandboxInParentHieracrchy(path);
            if (sandbox == null)
            {
                return false;
            }
            String full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            isTopLevelFolder = Directory.Exists(full) && ResilientPath.Equals(Path.GetDirectoryName(full), sandbox)
                && !Path.GetFileName(full).StartsWith(".", StringComparison.Ordinal);
            return true;
        }

        /// <summary>
        /// Whether the folder is a top-level folder of a sandbox.
        /// </summary>
        public static bool IsTopLevelFolder(String path)
        {
            bool isTopLevelFolder;
            return IsTopLevelFolder(path, out isTopLevelFolder) && isTopLevelFolder;
        }

        /// <summary>
        /// Stops the daemons of the sandboxes and leaves no sandbox current.
        /// </summary>
        public static void CloseFileAreas(IProgressMonitor monitor, String taskName)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, taskName, 2);
            try
            {
                SyncCache.Instance.SetCurrentCopyFileArea(null, new SubProgressMonitor(monitor, 1));
                FilesystemClient.DefaultInstance.StopDaemons(new SubProgressMonitor(monitor, 1));
            }
            finally
            {
                monitor.Done();
            }
        }
    }

    /// <summary>
    /// Keeps the pending changes shown in step with the sandbox after an operation changed it.
    /// </summary>
    public static class PendingChangesSynchronizer
    {
        /// <summary>
        /// Reads the current sandbox's sync view again and tells its listeners.
        /// </summary>
        public static void RaiseSyncCacheEvent()
        {
            SyncCache.Instance.RaiseSyncViewEvent();
        }
    }
}
