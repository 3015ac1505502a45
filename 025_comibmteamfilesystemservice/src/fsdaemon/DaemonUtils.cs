using System;
using System.IO;
using System.Net.Sockets;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.service.fsdaemon
{
    /// <summary>
    /// Finds the daemon of a sandbox from the metadata that the daemon keeps in the sandbox.
    /// </summary>
    internal static class DaemonUtils
    {
        /// <summary>
        /// The descriptor file in which a running daemon names its port and key.
        /// </summary>
        private const String RELATIVE_DESCRIPTOR_FILE_PATH = ".jazz5\\.descriptors.dat";

        /// <summary>
        /// The details of the daemon that the sandbox's descriptor names, when that daemon answers
        /// on its port; null when the sandbox has no descriptor or its daemon is gone.
        /// </summary>
        internal static FSDaemonConnectionInfo GetDaemonConnectionInformation(String sandbox, IProgressMonitor monitor)
        {
            String descriptor = ResilientPath.Combine(sandbox, RELATIVE_DESCRIPTOR_FILE_PATH);
            if (!File.Exists(descriptor))
            {
                return null;
            }
            FSDaemonConnectionInfo info = FSDaemonConnectionInfo.CreateFromCommandOutput(File.ReadAllText(descriptor));
            ProgressMonitorUtil.CheckCancel(monitor);
            if (info == null)
            {
                return null;
            }
            try
            {
                using (new TcpClient(info.BaseURI.Host, info.Port))
                {
                    return info;
                }
            }
            catch (SocketException)
            {
                return null;
            }
        }
    }
}
