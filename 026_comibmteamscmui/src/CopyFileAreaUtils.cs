using System;
using System.IO;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui
{
    /// <summary>
    /// Hands out a copy file area (a sandbox folder) for operations that need one to talk to the
    /// file system daemon: the current sandbox, or else a temporary folder that is shared by all
    /// callers and deleted when the last of them releases it.
    /// </summary>
    public class CopyFileAreaUtils
    {
        private static readonly CopyFileAreaUtils defaultInstance = new CopyFileAreaUtils();

        private readonly object sync = new object();
        private string temporaryArea;
        private int temporaryUsers;

        public static CopyFileAreaUtils DefaultInstance
        {
            get { return defaultInstance; }
        }

        public string AcquireACopyFileArea(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_COMPONENTS_MESSAGE, 1);
            try
            {
                string sandbox = FilesystemClient.DefaultInstance.CurrentSandbox;
                if (!String.IsNullOrEmpty(sandbox))
                {
                    return sandbox;
                }
                lock (sync)
                {
                    if (temporaryArea == null)
                    {
                        temporaryArea = PathUtil.GetTemporaryDirectory();
                    }
                    temporaryUsers++;
                    return temporaryArea;
                }
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Releases a temporary area acquired before; the current sandbox is left alone.
        /// </summary>
        public void ReleaseCopyFileAreaIfTemporary(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_COMPONENTS_MESSAGE, 1);
            try
            {
                lock (sync)
                {
                    if (temporaryArea == null || --temporaryUsers > 0)
                    {
                        return;
                    }
                    string area = temporaryArea;
                    temporaryArea = null;
                    temporaryUsers = 0;
                    if (Directory.Exists(area))
                    {
                        Directory.Delete(area, true);
                    }
                }
            }
            finally
            {
                monitor.Done();
            }
        }
    }
}
