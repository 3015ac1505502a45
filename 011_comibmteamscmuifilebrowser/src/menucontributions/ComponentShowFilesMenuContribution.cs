/*
 * Adds a show-repository-files entry to the context menu of component elements. For each
 * ComponentWrapper it creates a handler tied to the browser view and that wrapper. It binds the
 * shared ShowRepositoryFiles command to the handler's callbacks on the menu item itself. Other
 * elements get no item. So do components that have neither a workspace wrapper nor a describing
 * DTO.
 */
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.scm.ui.filebrowser.handlers;
using com.ibm.team.scm.ui.filebrowser.commands;
using System.Windows.Automation;

namespace com.ibm.team.scm.ui.filebrowser.menucontributions
{
    public class ComponentShowFilesMenuContribution : MenuContribution
    {
        /// <summary>
        /// The browser view handed to every handler this contribution creates.
        /// </summary>
        readonly IRepositoryFileBrowserView sccProviderPkg;

        public ComponentShowFilesMenuContribution(IRepositoryFileBrowserView sccProviderPkg)
            : base()
        {
            this.sccProviderPkg = sccProviderPkg;
        }

        public override ContributedMenuItem CreateMenuItem(object element)
        {
            ComponentWrapper wrapper = element as ComponentWrapper;

            // Returning null means no menu item for this element.
            if (wrapper == null)
                return null;

            // do not add to a baseline view (it may be changed in outbound or 3-way replacments from
            // the component change data, however it currently contains only the object for the original
            // version.
            if (wrapper.WorkspaceWrapper == null && wrapper.DescribingDTO==null)
                return null;

            //CommandHandler
            var handler = new ComponentShowFileHandler(sccProviderPkg, wrapper);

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
            // Routed commands look for bindings starting at the item, so each item reaches its own
            // handler even though all items share one command object.
            menuItem.CommandBindings.Add(cmdShowRepositoryFile);

            menuItem.MenuGroup = MenuGroup.STANDARD_COMMANDS;
            // The workspace contribution uses 9 for the same command.
            menuItem.Relevance = 7;

            // Gives UI automation a fixed identifier for finding this menu item.
            AutomationProperties.SetAutomationId(menuItem, "RtcNet_ComponentShowFilesMenu");

            return menuItem;
        }
    }
}
