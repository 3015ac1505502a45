/*
 * Page keys for RepositoryBrowserView.SetActiveViewPage; any other string, this initial key
 * included, selects the initial page.
 */
namespace com.ibm.team.scm.ui.filebrowser.view
{
    class FileBrowserPageRegistry
    {
        public const string INITIAL_PAGE = "com.ibm.team.scm.ui.filebrowser.view.initial";
        public const string IN_PROGRESS_PAGE = "com.ibm.team.scm.ui.filebrowser.view.inprogress";
        public const string LIST_VIEW_PAGE = "com.ibm.team.scm.ui.filebrowser.view.list";
    }
}
