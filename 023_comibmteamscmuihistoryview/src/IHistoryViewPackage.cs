using System.Windows;
using com.ibm.team.scm.ui.historyview.view;
using com.ibm.team.RTC.NET.ws.rad.ui.viewmgr;

namespace com.ibm.team.scm.ui.historyview
{
    /// <summary>
    /// Gives access to the history view and tells whether a solution is open.
    /// </summary>
    public interface IHistoryViewPackage
    {
        HistoryView GetHistoryView();

        bool IsThereAnActiveSolution();
    }
}
