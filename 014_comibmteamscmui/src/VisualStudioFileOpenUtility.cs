/*
 * Opens a file in the Visual Studio editor by passing its path, together with the service provider
 * given at construction, to VsShellUtilities.OpenDocument.
 */
namespace com.ibm.team.scm.ui
{
    using Microsoft.VisualStudio.Shell;
    using System;

    internal class VisualStudioFileOpenUtility : IFileOpenUtility
    {
        // Fields
        private IServiceProvider serviceProvider;

        // Methods
        public VisualStudioFileOpenUtility(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public void OpenFile(string path)
        {
            VsShellUtilities.OpenDocument(this.serviceProvider, path);
        }
    }
}
