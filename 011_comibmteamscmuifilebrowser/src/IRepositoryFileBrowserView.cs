using com.ibm.team.scm.ui.filebrowser.view;

namespace com.ibm.team.scm.ui.filebrowser
{
    /// <summary>
    /// Interface provides the ability to obtain the RepositoryFileBrowserView
    /// </summary>
    public interface IRepositoryFileBrowserView
    {
        /// <summary>
        /// Get the file browser view
        /// </summary>
        /// <returns> The file browser view</returns>
        RepositoryBrowserView GetFileBrowserView();
    }    
}
