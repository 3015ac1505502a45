namespace com.ibm.team.scm.ui.filebrowser
{
    /// <summary>
    /// Supplies the file browser tool window.
    /// </summary>
    public interface IRepositoryFileBrowserToolWindowProvider
    {
        ///<summary>Get the tool window for the file browser.</summary>
        ///<returns>the file browser tool window.</returns>
        RepositoryFileBrowserToolWindow GetToolWindow_FileBrowser();
    }
}
