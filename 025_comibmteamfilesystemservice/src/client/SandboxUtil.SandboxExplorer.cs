using System;
using System.IO;
using System.Linq;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.locks;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client.internalimpl;
using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// What the sandbox explorer asks of a sandbox's items, and leaving a sandbox.
    /// </summary>
    public static partial class SandboxUtil
    {
        /// <summary>
        /// Whether the path is the current sandbox.
        /// </summary>
        public static bool IsCurrentSandbox(String path)
        {
            String current = FilesystemClient.DefaultInstance.CurrentSandbox;
            return !String.IsNullOrEmpty(current) && !String.IsNullOrEmpty(path) && ResilientPath.Equals(path, current);
        }

        public static bool IsCurrentSandbox(SandboxItemWrapper wrapper)
        {
            return wrapper != null && IsCurrentSandbox(wrapper.Handle.FullName);
        }

        /// <summary>
        /// Whether the entry is a folder right below a sandbox (the root of a share or a metadata folder).
        /// </summary>
        public static bool IsTopLevelFolder(FileSystemInfo info)
        {
            DirectoryInfo folder = info as DirectoryInfo;
            return folder != null && folder.Parent != null && IsAnExistingSandbox(folder.Parent.FullName);
        }

        /// <summary>
        /// Whether the file lies right below a sandbox.
        /// </summary>
        public static bool IsTopLevelFile(String path)
        {
            String parent = Path.GetDirectoryName(Path.GetFullPath(path));
            return parent != null && IsAnExistingSandbox(parent);
        }

        /// <summary>
        /// Whether the file (a full path) is locked in the repository, as the daemon of its sandbox tells.
        /// </summary>
        public static bool IsLocked(String path)
        {
            String sandbox = FindExistingSandboxInParentHieracrchy(path);
            if (sandbox == null)
            {
                return false;
            }
            LockedResourcesDTO locks = FilesystemClient.DefaultInstance.GetLockedResources(sandbox, new NullProgressMonitor());
            return locks != null && locks.LockedShareables != null && locks.LockedShareables.Any(locked => locked.LockedShareable != null
                && locked.LockedShareable.RelativePath != null && locked.LockedShareable.RelativePath.Segments != null
                && ResilientPath.Equals(Path.Combine(locked.LockedShareable.SandboxPath ?? sandbox, Path.Combine(locked.LockedShareable.RelativePath.Segments)), path));
        }

        /// <summary>
        /// Copies what the daemon tells of the item (shared, ignored, its repository and item id) onto its wrapper.
        /// </summary>
        public static void FillInShareDetails(SandboxItemWrapper wrapper, ResourcePropertiesDTO properties)
        {
            if (wrapper == null || properties == null)
            {
                return;
            }
            wrapper.IsShared = properties.Shared;
            wrapper.IsIgnored = properties.Ignored;
            wrapper.FileId = properties.ItemId;
            wrapper.Repository = properties.Share == null || String.IsNullOrEmpty(properties.Share.RepositoryURL)
                ? null : TeamRepositoryClient.DefaultInstance.GetTeamRepository(properties.Share.RepositoryURL);
        }

        /// <summary>
        /// Closes the solution open in the IDE, then leaves the sandboxes as CloseFileAreas does.
        /// </summary>
        public static void CloseFileAreasAndSolution(IProgressMonitor monitor, String taskName)
        {
            DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
            if (dte != null && dte.Solution != null && dte.Solution.IsOpen)
            {
                dte.Solution.Close(true);
            }
            CloseFileAreas(monitor, taskName);
        }

        /// <summary>
        /// Leaves no sandbox current; the daemons keep running.
        /// </summary>
        public static void UnsetSandbox(IProgressMonitor monitor, String taskName)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, taskName, 1);
            try
            {
                SyncCache.Instance.SetCurrentCopyFileArea(null, new SubProgressMonitor(monitor, 1));
            }
            finally
            {
                monitor.Done();
            }
        }
    }
}
