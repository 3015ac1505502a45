/*
 * String identifiers for the history view's three pages: the initial page, a page shown while work
 * is in progress, and the list page.
 */
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui.historyview.view
{
    public static class HistoryViewPageRegistry
    {
        public const string INITIAL_PAGE =     "com.ibm.team.scm.ui.historyview.initial";
        public const string IN_PROGRESS_PAGE = "com.ibm.team.scm.ui.historyview.inprogress";
        public const string LIST_VIEW_PAGE =   "com.ibm.team.scm.ui.historyview.list";
    }
}
