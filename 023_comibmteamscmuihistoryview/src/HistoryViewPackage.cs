using System.Runtime.InteropServices;
using com.ibm.team.scm.ui.historyview.options;
using com.ibm.team.scm.ui.historyview.view;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace com.ibm.team.scm.ui.historyview
{
    /// <summary>
    /// The package of the history view: it registers the view's tool window and its options page,
    /// and hands the view to the commands that show a history in it.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideToolWindow(typeof(HistoryViewToolWindow))]
    [ProvideOptionPage(typeof(HistoryOptionsPage), "Source Control", "History", 0, 0, true)]
    [Guid("8d12d631-6e8f-472d-823c-c82ba14a93a0")]
    public sealed class HistoryViewPackage : Package, IHistoryViewPackage
    {
        /// <summary>
        /// The view of the history tool window, which is created and shown when it is not.
        /// </summary>
        public HistoryView GetHistoryView()
        {
            HistoryViewToolWindow window = (HistoryViewToolWindow)FindToolWindow(typeof(HistoryViewToolWindow), 0, true);
            ErrorHandler.ThrowOnFailure(((IVsWindowFrame)window.Frame).Show());
            window.GetElementHost();
            return window.GetHistoryView();
        }

        public bool IsThereAnActiveSolution()
        {
            IVsSolution solution = GetService(typeof(SVsSolution)) as IVsSolution;
            object open;
            return solution != null && ErrorHandler.Succeeded(solution.GetProperty((int)__VSPROPID.VSPROPID_IsSolutionOpen, out open)) && (bool)open;
        }
    }
}
