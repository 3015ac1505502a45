/*
 * Adds a Show Repository Files menu item for a workspace and wires a per-item
 * WorkspaceShowFileHandler through a CommandBinding on the item. It shares the command, header and
 * icon of the component item and differs in handler, relevance and automation id.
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
    class WorkspaceShowFilesMenuContribution : MenuContribution
    {
        private readonly JazzSccProvider sccProviderPkg;

        public WorkspaceShowFilesMenuContribution(JazzSccProvider sccProviderPkg)
        {
            this.sccProviderPkg = sccProviderPkg;
        }

        public override ContributedMenuItem CreateMenuItem(object element)
        {
            var workspace = element as WorkspaceWrapper;

            // Any element that is not a workspace wrapper gets no item from this contribution.
            if (workspace == null)
            {
                return null;
            }

            WorkspaceShowFileHandler handler = new WorkspaceShowFileHandler(sccProviderPkg, workspace);
            CommandBinding commandBinding = new CommandBinding(ShowFileCommands.ShowRepositoryFiles,
                                                                handler.CmdExecuted, handler.CmdCanExecute);

            ContributedMenuItem item = new ContributedMenuItem();
            item.Command = ShowFileCommands.ShowRepositoryFiles;
            item.Header = ScmUIResources.SHOW_REPOSITORY_FILES;
            item.Icon = SCMImageCollection.GetImage("filesystem_view.gif");
            item.SnapsToDevicePixels = true;
            // Attaching the binding to the item keeps each workspace's handler separate, even
            // though all of them use ShowRepositoryFiles.
            item.CommandBindings.Add(commandBinding);
            item.MenuGroup = MenuGroup.BEFORE_CUSTOM;
            item.Relevance = 9;
            // A fixed automation id, distinct from the component item's.
            AutomationProperties.SetAutomationId(item, "RtcNet_WorkspaceShowFilesMenu");
            return item;
        }
    }
}
