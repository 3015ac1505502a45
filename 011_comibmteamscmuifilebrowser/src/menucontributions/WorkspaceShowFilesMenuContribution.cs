/*
 * Adds the same show-repository-files entry to the context menu of workspace elements. It differs
 * from the component version in three ways. Any WorkspaceWrapper qualifies, with no further check.
 * It uses a WorkspaceShowFileHandler. It has its own relevance and automation ID.
 */
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.filebrowser.handlers;
using com.ibm.team.scm.ui.filebrowser.commands;
using System.Windows.Automation;

namespace com.ibm.team.scm.ui.filebrowser.menucontributions
{
    public class WorkspaceShowFilesMenuContribution : MenuContribution
    {
        readonly IRepositoryFileBrowserView sccProviderPkg;

        public WorkspaceShowFilesMenuContribution(IRepositoryFileBrowserView sccProviderPkg)
            : base()
        {
            this.sccProviderPkg = sccProviderPkg;
        }

        public override ContributedMenuItem CreateMenuItem(object element)
        {
            WorkspaceWrapper wrapper = element as WorkspaceWrapper;

            if (wrapper == null)
                return null;

            //CommandHandler
            var handler = new WorkspaceShowFileHandler(sccProviderPkg, wrapper);

            //Command
            var cmdShowRepositoryFile = new CommandBinding(
                    ShowFileCommands.ShowRepositoryFiles,
                    handler.CmdExecuted,
                    handler.CmdCanExecute
                );

            ContributedMenuItem menuItem = new ContributedMenuItem();
            menuItem.Command = ShowFileCommands.ShowRepositoryFiles;
            menuItem.Header = com.ibm.team.scm.ui.filebrowser.resources.RepositoryBrowserResources.ShowRepositoryFiles_Menu;
            menuItem.Icon = ImagePool.GetImage("filesystem_view.gif");
            menuItem.SnapsToDevicePixels = true;
            // Binding on the item means a command raised from it resolves to this item's handler
            // first.
            menuItem.CommandBindings.Add(cmdShowRepositoryFile);

            menuItem.MenuGroup = MenuGroup.STANDARD_COMMANDS;
            menuItem.Relevance = 9;

            AutomationProperties.SetAutomationId(menuItem, "RtcNet_WorkspaceShowFilesMenu");

            return menuItem;
        }
    }
}
