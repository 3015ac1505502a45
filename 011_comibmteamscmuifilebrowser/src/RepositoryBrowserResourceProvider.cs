/*
 * Exposes selected strings from RepositoryBrowserResources as static fields under shorter names,
 * for UI code such as the file list page's error reporting to use.
 */
using com.ibm.team.scm.ui.filebrowser.resources;

namespace com.ibm.team.scm.ui.filebrowser
{
    /// <summary>
    /// Provides localized stings for the UI .
    /// </summary>
    public static class RepositoryBrowserResourceProvider
    {
        /// <summary>
        /// Each field is read from RepositoryBrowserResources once, when this class is first
        /// initialized; a later change to what those resources return does not reach these fields.
        /// </summary>
        public static string GenericErrorOpeningFile = RepositoryBrowserResources.GenericErrorOpeningFile;
        public static string CompareEditor = RepositoryBrowserResources.CompareEditor;
        public static string OpeningRemoteFile = RepositoryBrowserResources.OpeningRemoteFile;
        public static string OpeningLocalFile = RepositoryBrowserResources.OpeningLocalFile;

        public static string DefaultEditorNotFound = RepositoryBrowserResources.DefaultEditorNotFound;
        public static string LocalFileNotFound = RepositoryBrowserResources.LocalFileNotFound;

        /// <summary>
        /// These three hold the menu label entries (the _Menu resources), not the message texts
        /// such as LoadFileAs below.
        /// </summary>
        public static string OpenLocalFile = RepositoryBrowserResources.OpenLocalFile_Menu;
        public static string OpenRemoteFile = RepositoryBrowserResources.OpenRemoteFile_Menu;
        public static string LoadAs = RepositoryBrowserResources.LoadAs_Menu;

        public static string LoadFileAs = RepositoryBrowserResources.LoadFileAs;
        public static string LoadFolderAs = RepositoryBrowserResources.LoadFolderAs;

        public static string GettingResourcePath = RepositoryBrowserResources.GettingResourcePath;
        public static string GenericErrorLoadAs = RepositoryBrowserResources.GenericErrorLoadAs;

        public static string PreExecuteWarning = RepositoryBrowserResources.PreExecuteWarning;

        public static string Workspace = RepositoryBrowserResources.Workspace;
        public static string Component = RepositoryBrowserResources.Component;

        public static string OpenFile = RepositoryBrowserResources.OpenFile;

    }
}
