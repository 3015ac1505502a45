/*
 * Adds an Open Remote File item to a context menu when exactly one file is selected.
 * CreateMenuItems turns the selected element into a FileItemWrapper, by conversion for a sandbox
 * item or by cast otherwise. It then passes that wrapper, the package, the parent view and a file
 * flag to FileItemOpenRemoteHandler, whose execute and can-execute callbacks back the item's
 * command binding.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Automation;
using System.Windows.Input;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.ui.filebrowser;
using com.ibm.team.scm.ui.filebrowser.commands;
using com.ibm.team.scm.ui.filemenu.handlers;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.scm.ui.filemenu.menucontributions
{
    class FileItemOpenRemoteMenuContribution: MenuContribution
    {
		private readonly JazzSccProvider sccProviderPkg;

		public FileItemOpenRemoteMenuContribution(JazzSccProvider sccProviderPkg)
		{
			this.sccProviderPkg = sccProviderPkg;
		}

        public override void CreateMenuItems(com.ibm.team.foundation.ui.registry.Selection selection, ICollection<ContributedMenuItem> result)
		{
            // An empty selection or several selected elements add no item.
            if (selection == null || selection.Count != 1) 
				return;

			FileItemWrapper fiw = null;
		    bool isFile = true;
            if (selection.SelectedElements[0] is SandboxItemWrapper)
            {
                var sitem = selection.SelectedElements[0] as SandboxItemWrapper;
                FileSystemInfo obj = sitem.Handle;

                // Folders on disk are not offered this item.
                if (obj is System.IO.DirectoryInfo)
                    return;

                fiw = SandboxItemWrapperConverter.GetFileItemWraper(selection.SelectedElements[0] as SandboxItemWrapper);
                // A symbolic link is passed as not a file, whatever it points to.
                isFile = !sitem.IsSymLink && sitem.IsFile;
            }
            else
                fiw = selection.SelectedElements[0] as FileItemWrapper;

			// Elements that are neither sandbox nor file item wrappers end here with no item
			// added.
			if (fiw == null)
				return;

			var openRemoteFile = new FileItemOpenRemoteHandler(sccProviderPkg, fiw, selection.ParentView, isFile);
            var commandBinding = new CommandBinding(ShowFileCommands.OpenRemoteFile, openRemoteFile.CmdExecuted, openRemoteFile.CmdCanExecute);
            var item = new ContributedMenuItem { Command = ShowFileCommands.OpenRemoteFile, Header = RepositoryBrowserResourceProvider.OpenRemoteFile, CommandBindings = { commandBinding}, MenuGroup = MenuGroup.Edit, Relevance = 5 };
		    AutomationProperties.SetAutomationId(item, "RtcNet_OpenRemoteFileMenu");

			result.Add(item);
		}
    }
}
