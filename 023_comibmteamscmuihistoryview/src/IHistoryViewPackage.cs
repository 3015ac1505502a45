/*
 * Contract through which a host supplies its history view and reports whether a solution is
 * active.
 */
using System.Windows;
using com.ibm.team.scm.ui.historyview.view;

namespace com.ibm.team.scm.ui.historyview
{
    public interface IHistoryViewPackage
    {
        HistoryView GetHistoryView();

        bool IsThereAnActiveSolution();
    }
}
