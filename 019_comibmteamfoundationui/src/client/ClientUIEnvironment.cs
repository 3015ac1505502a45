using System.Windows;
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;

namespace com.ibm.team.foundation.ui.client
{
    /// <summary>
    /// What the client that hosts the UI offers to it.
    /// </summary>
    public interface IClientUIProvider
    {
        /// <summary>
        /// A viewer that shows an operation's progress where the client shows status.
        /// </summary>
        IProgressViewer GetStatusViewer(Dispatcher dispatcher, string title);

        IProgressViewer GetStatusViewer(DependencyObject element, string title);

        /// <summary>
        /// True when operations may run on worker threads while the UI goes on.
        /// </summary>
        bool SupportsMultiThreadedUI();
    }

    /// <summary>
    /// The client the UI runs in; by default the IDE.
    /// </summary>
    public static class ClientUIEnvironment
    {
        private static IClientUIProvider provider;

        public static IClientUIProvider CurrentClientUIProvider
        {
            get
            {
                if (provider == null)
                {
                    provider = new VisualStudioClientUIProvider();
                }
                return provider;
            }
            set { provider = value; }
        }

        /// <summary>
        /// The IDE shows status in its status bar, and runs operations in the background.
        /// </summary>
        private class VisualStudioClientUIProvider : IClientUIProvider
        {
            public IProgressViewer GetStatusViewer(Dispatcher dispatcher, string title)
            {
                return new VsStatusbarProgressViewer(dispatcher, title);
            }

            public IProgressViewer GetStatusViewer(DependencyObject element, string title)
            {
                return new VsStatusbarProgressViewer(element, title);
            }

            public bool SupportsMultiThreadedUI()
            {
                return true;
            }
        }
    }
}
