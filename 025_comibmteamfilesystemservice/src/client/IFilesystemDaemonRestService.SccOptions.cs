using System;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The daemon's settings that the source control options set for each sandbox.
    /// </summary>
    public partial interface IFilesystemDaemonRestService
    {
        /// <summary>
        /// The number of threads that the daemon uses for the sandbox's transfers.
        /// </summary>
        void postMaximumThreads(String sandboxPath, int maximumThreads, IProgressMonitor monitor);

        /// <summary>
        /// Whether the daemon checks the sandbox's changes in as they are made.
        /// </summary>
        void postAutoCheckin(String sandboxPath, bool autoCheckin, IProgressMonitor monitor);

        /// <summary>
        /// Whether the daemon watches the sandbox for changes made outside the IDE.
        /// </summary>
        void postSandboxListening(String sandboxPath, bool listen, IProgressMonitor monitor);
    }
}
