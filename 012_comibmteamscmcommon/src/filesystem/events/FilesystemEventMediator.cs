/*
 * Defines the argument types for sandbox events and one shared mediator that raises them. Each On
 * method copies the event's handler list into a local, checks it for null, and only then builds
 * the args and calls the handlers synchronously. Connection and load/unload events wrap the
 * sandbox path in a new SandboxWorkingCopy, while tracking events carry it as a plain string.
 */
using System;

namespace com.ibm.team.filesystem.common.events
{
    public class SandboxEventArgs : EventArgs
    {
        /// <summary>
        /// A new copy is built for each raise, so listeners do not share one instance across
        /// events.
        /// </summary>
        public readonly SandboxWorkingCopy sandbox;

        public SandboxEventArgs(SandboxWorkingCopy sandbox)
        {
            this.sandbox = sandbox;
        }
    }

    /// <summary>
    /// A repository workspace that a sandbox now tracks: its pending changes are shown from there.
    /// </summary>
    public class TrackWorkspaceEventArgs : EventArgs
    {
        /// <summary>
        /// All three values are stored as given, with no checks for null or empty.
        /// </summary>
        public TrackWorkspaceEventArgs(String repositoryURI, String sandbox, String workspaceItemId)
        {
            RepositoryURI = repositoryURI;
            Sandbox = sandbox;
            WorkspaceItemId = workspaceItemId;
        }

        public String RepositoryURI { get; private set; }
        public String Sandbox { get; private set; }
        public String WorkspaceItemId { get; private set; }
    }

    /// <summary>
    /// The process-wide mediator of sandbox events: loads and unloads, connections, tracked
    /// workspaces.
    /// </summary>
    public class FilesystemEventMediator
    {
        private static readonly FilesystemEventMediator defaultInstance = new FilesystemEventMediator();

        public static FilesystemEventMediator DefaultInstance
        {
            get { return defaultInstance; }
        }

        public event EventHandler<SandboxEventArgs> SandboxConnected;
        public event EventHandler<SandboxEventArgs> LoadedUnloadedElements;
        public event EventHandler<TrackWorkspaceEventArgs> WorkspaceTracked;

        public void OnSandboxConnected(object sender, String sandbox)
        {
            // Copying the event to a local first means a listener that unsubscribes between the
            // check and the call cannot cause a NullReferenceException. No args are built when
            // nobody listens.
            EventHandler<SandboxEventArgs> handler = SandboxConnected;
            if (handler != null)
            {
                handler(sender, new SandboxEventArgs(new SandboxWorkingCopy(sandbox)));
            }
        }

        public void OnElementsLoadedUnloaded(object sender, String sandbox)
        {
            EventHandler<SandboxEventArgs> handler = LoadedUnloadedElements;
            if (handler != null)
            {
                // Listeners subscribe to LoadedUnloadedElements; callers raise it through
                // OnElementsLoadedUnloaded.
                handler(sender, new SandboxEventArgs(new SandboxWorkingCopy(sandbox)));
            }
        }

        public void OnTrackWorkspace(object sender, String repositoryURI, String sandbox, String workspaceItemId)
        {
            EventHandler<TrackWorkspaceEventArgs> handler = WorkspaceTracked;
            if (handler != null)
            {
                handler(sender, new TrackWorkspaceEventArgs(repositoryURI, sandbox, workspaceItemId));
            }
        }
    }
}
