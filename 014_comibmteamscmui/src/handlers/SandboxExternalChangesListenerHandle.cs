/*
 * Turns sandbox change listening on or off when the preference for automatically syncing external
 * changes is toggled. The constructor subscribes to the default SCM event mediator. Each event for
 * that preference runs a blocking operation that enables or disables listening through the default
 * filesystem client. Progress is shown in the Visual Studio status bar, and the viewer is finished
 * afterwards.
 */
namespace com.ibm.team.scm.ui.handlers
{
    using com.ibm.team.filesystem.client;
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.ui.operationrunner;
    using com.ibm.team.scm.common.events;
    using com.ibm.team.scm.common.preferences;
    using com.ibm.team.scm.ui.resources;
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Threading;

    internal class SandboxExternalChangesListenerHandle
    {
        public SandboxExternalChangesListenerHandle()
        {
            ScmEventMediator.DefaultInstance.ScmPreferencesChanged += new EventHandler<ScmPreferencesEventArgs>(this.ScmPreferencesChanged);
        }

        private void ScmPreferencesChanged(object sender, ScmPreferencesEventArgs e)
        {
            // Changes to any other preference are ignored.
            if (e.PreferenceType == ScmPreferenceType.SYNC_EXTERNAL_CHANGES_AUTOMATICALLY)
            {
                // The viewer is bound to the dispatcher of the thread that raises the event.
                VsStatusbarProgressViewer viewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, ScmUIResources.Sync_External_Changes);
                OperationRunner<object, object> runner = new OperationRunner<object, object>(viewer);
                runner.IsBlocking = true;
                // e.Value holds the new preference state, where true enables listening and false
                // disables it.
                if (e.Value)
                {
                    runner.Run(delegate (object obj, IProgressMonitor monitor) {
                        FilesystemClient.DefaultInstance.EnableSandboxListening(monitor);
                        return null;
                    }, null, null);
                }
                else
                {
                    runner.Run(delegate (object obj, IProgressMonitor monitor) {
                        FilesystemClient.DefaultInstance.DisableSandboxListening(monitor);
                        return null;
                    }, null, null);
                }
                // Reached after either branch, so the status bar viewer is finished in both cases.
                viewer.Finish(false);
            }
        }
    }
}
