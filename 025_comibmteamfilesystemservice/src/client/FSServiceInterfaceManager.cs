using System;
using System.IO;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// Hands out the REST client of the SCM daemon that serves a copy file area (a sandbox),
    /// starting the daemon when none serves it, and disconnects from it again.
    /// </summary>
    public class FSServiceInterfaceManager
    {
        private static readonly FSServiceInterfaceManager instance = new FSServiceInterfaceManager();

        public static FSServiceInterfaceManager DefaultInstance
        {
            get { return instance; }
        }

        private FSServiceInterfaceManager()
        {
        }

        public IFilesystemDaemonRestService GetFilesystemRestClient(String copyFileArea, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, 1);
            try
            {
                return FilesystemClient.DefaultInstance.GetDaemonRestService(copyFileArea);
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// The client of the daemon of the current copy file area; when there is none, of a daemon
        /// on the temporary folder.
        /// </summary>
        public IFilesystemDaemonRestService GetFilesystemRestClient(IProgressMonitor monitor)
        {
            return GetFilesystemRestClient(SyncCache.Instance.GetCopyFileArea() ?? Path.GetTempPath(), monitor);
        }

        public bool IsDaemonRunning(String copyFileArea)
        {
            return FilesystemClient.DefaultInstance.IsDaemonRunning(copyFileArea);
        }

        /// <summary>
        /// Stops the daemon that was started for the copy file area.
        /// </summary>
        public void Disconnect(String copyFileArea, IProgressMonitor monitor)
        {
            FilesystemClient.DefaultInstance.StopDaemon(copyFileArea, monitor);
        }
    }
}
