/*
 * Declares how callers reach the sandbox explorer tool window. One method brings the window into
 * view, and the other returns the window instance itself.
 */
using System.Windows;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
namespace com.ibm.team.filesystem.ui.sandboxexplorer
{
    public interface ISandboxToolWindowProvider
    {

        void ShowSandboxExplorerToolWindow();
        SandboxExplorerToolWindow GetSandboxExplorerToolWindow();
    }
}
