using System;
using System.IO;
using System.Windows;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.ui.resources;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.scm.ui.util
{
    /// <summary>
    /// Opens the local copy of a file in the IDE's editor: the file at a path, or the sandbox's
    /// copy of a repository file (its path relative to the current sandbox).
    /// </summary>
    public class OpenLocalFileUtility
    {
        private readonly IServiceProvider serviceProvider;
        private readonly DependencyObject parent;
        private readonly FileItemWrapper fileItemWrapper;
        private readonly string fileName;

        public OpenLocalFileUtility(IServiceProvider serviceProvider, DependencyObject parent, FileItemWrapper fileItemWrapper)
        {
            this.serviceProvider = serviceProvider;
            this.parent = parent;
            this.fileItemWrapper = fileItemWrapper;
        }

        public OpenLocalFileUtility(IServiceProvider serviceProvider, DependencyObject parent, string fileName)
        {
            this.serviceProvider = serviceProvider;
            this.parent = parent;
            this.fileName = fileName;
        }

        /// <summary>
        /// The local file: the path given, or the file's place in the current sandbox; null when
        /// there is no current sandbox.
        /// </summary>
        public string LocalPath
        {
            get
            {
                if (fileName != null)
                {
                    return fileName;
                }
                string sandbox = FilesystemClient.DefaultInstance.CurrentSandbox;
                return String.IsNullOrEmpty(sandbox) ? null : FilesystemClient.DefaultInstance.GetOSPath(sandbox, fileItemWrapper.RelativePath, null);
            }
        }

        public void StartOpenLocalFileOperation()
        {
            string path = LocalPath;
            if (path == null || !File.Exists(path))
            {
                MessageDialog.Error(parent, SCMUILibraryResources.OpeningLocalFile, SCMUILibraryResources.GenericErrorOpeningLocalFile);
                return;
            }
            if (serviceProvider != null)
            {
                VsShellUtilities.OpenDocument(serviceProvider, path);
            }
            else if (ScmClientUIEnvironment.CurrentFileOpenUtility != null)
            {
                ScmClientUIEnvironment.CurrentFileOpenUtility.OpenFile(path);
            }
        }
    }
}
