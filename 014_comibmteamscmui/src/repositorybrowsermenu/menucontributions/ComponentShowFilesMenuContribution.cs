/*
 * Adds a Show Repository Files menu item for a component. Each item gets its own
 * ComponentShowFileHandler, bound through a CommandBinding on the item itself, so running the item
 * reaches the handler for that component.
 */
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.filebrowser.commands;
using com.ibm.team.scm.ui.repositorybrowsermenu.handlers;
using com.ibm.team.scm.ui.resources;
using System.Windows.Automation;

namespace com.ibm.team.scm.ui.repositorybrowsermenu.menucontributions
{
    class ComponentShowFilesMenuContribution : MenuContribution
    {
        private readonly JazzSccProvider sccProviderPkg;

        public ComponentShowFilesMenuContribution(JazzSccProvider sccProviderPkg)
        {
            this.sccProviderPkg = sccProviderPkg;
        }

        public override ContributedMenuItem CreateMenuItem(object element)
        {
            var component = element as ComponentWrapper;

            if (component == null)
            {
                return null;
            }

            // Skipped when the component has neither a workspace nor a describing DTO, since the
            // label and the browser input take their workspace from one of these.
            if (component.WorkspaceWrapper == null && component.DescribingDTO == null)
            {
                return null;
            }

            ComponentShowFileHandler handler = new ComponentShowFileHandler(sccProviderPkg, component);
            CommandBinding commandBinding = new CommandBinding(ShowFileCommands.ShowRepositoryFiles,
                                                                handler.CmdExecuted, handler.CmdCanExecute);

            ContributedMenuItem item = new ContributedMenuItem();
            item.Command = ShowFileCommands.ShowRepositoryFiles;
            item.Header = ScmUIResources.SHOW_REPOSITORY_FILES;
            item.Icon = SCMImageCollection.GetImage("filesystem_view.gif");
            item.SnapsToDevicePixels = true;
            // Because the binding sits on the item, the shared ShowRepositoryFiles command reaches
            // this item's handler and not another component's.
            item.CommandBindings.Add(commandBinding);
            item.MenuGroup = MenuGroup.BEFORE_CUSTOM;
            item.Relevance = 7;
            // A fixed automation id for UI automation lookups.
            AutomationProperties.SetAutomationId(item, "RtcNet_ComponentShowFilesMenu");
            return item;
        }
    }
}
