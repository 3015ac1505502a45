/*
 * Pushes one source control setting to each sandbox whose daemon is attached and running. Each
 * public method passes its daemon call to OnAllSandboxes, which lists the sandboxes under the lock
 * on daemons and then calls each one outside the lock, giving each call its own share of the
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The source control options, set on every sandbox whose daemon runs.
    /// </summary>
    public partial class FilesystemClient
    {
        public void SetMaximumThreadsOnAllSandboxes(int maximumThreads, IProgressMonitor monitor)
        {
            OnAllSandboxes(monitor, (service, sandbox, sub) => service.postMaximumThreads(sandbox, maximumThreads, sub));
        }

        public void SetCheckinPolicyOnAllCfas(bool autoCheckin, IProgressMonitor monitor)
        {
            OnAllSandboxes(monitor, (service, sandbox, sub) => service.postAutoCheckin(sandbox, autoCheckin, sub));
        }

        public void EnableSandboxListening(IProgressMonitor monitor)
        {
            OnAllSandboxes(monitor, (service, sandbox, sub) => service.postSandboxListening(sandbox, true, sub));
        }

        public void DisableSandboxListening(IProgressMonitor monitor)
        {
            OnAllSandboxes(monitor, (service, sandbox, sub) => service.postSandboxListening(sandbox, false, sub));
        }

        private void OnAllSandboxes(IProgressMonitor monitor, Action<IFilesystemDaemonRestService, String, IProgressMonitor> call)
        {
            List<String> sandboxes;
            lock (daemons)
            {
                // Only sandboxes with an attached, running daemon are listed, so sandboxes with no
                // daemon are skipped and no daemon is started for them.
                sandboxes = daemons.Where(entry => entry.Value.IsAttachedToARunningDaemon()).Select(entry => entry.Key).ToList();
            }
            // With three sandboxes there are three units of work, one per call. With none there is
            // still one unit, which Done closes.
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, Math.Max(sandboxes.Count, 1));
            try
            {
                foreach (String sandbox in sandboxes)
                {
                    // If a daemon stopped after the list was taken, GetDaemonService starts a new
                    // one for that sandbox.
                    call(GetDaemonService(sandbox), sandbox, new SubProgressMonitor(monitor, 1));
                }
            }
            finally
            {
                monitor.Done();
            }
        }
    }
}
