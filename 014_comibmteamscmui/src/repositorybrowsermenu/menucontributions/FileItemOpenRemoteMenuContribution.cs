/*
 * Offers Open Remote File for a single selected file, built like the open-local item but requiring
 * a FileItemWrapper. A sandbox selection must convert to one. Directories, failed conversions,
 * other element types and multi-element selections add no item.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.ui.filebrowser.commands;
using com.ibm.team.scm.ui.repositorybrowsermenu.handlers;
using System.Windows.Automation;

namespace com.ibm.team.scm.ui.repositorybrowsermenu.menucontributions
{
    class FileItemOpenRemoteMenuContribution : MenuContribution
    {
        private readonly JazzSccProvider sccProviderPkg;

        public FileItemOpenRemoteMenuContribution(JazzSccProvider sccProviderPkg)
        {
            this.sccProviderPkg = sccProviderPkg;
        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if (selection == null || selection.Count != 1)
            {
                return;
            }

            FileItemWrapper fileItemWrapper = null;
            SandboxItemWrapper sandboxItemWrapper = null;
            // A sandbox file is converted so that the remote handler always receives a
            // FileItemWrapper.
            if (selection.SelectedElements[0] is SandboxItemWrapper)
            {
                sandboxItemWrapper = selection.SelectedElements[0] as SandboxItemWrapper;
                var fileSystemInfo = sandboxItemWrapper.Handle;
                if (fileSystemInfo is System.IO.DirectoryInfo)
                {
                    return;
                }

                fileItemWrapper = SandboxItemWrapperConverter.GetFileItemWraper(selection.SelectedElements[0] as SandboxItemWrapper);

            }
            else
            {
                fileItemWrapper = selection.SelectedElements[0] as FileItemWrapper;
            }

            // Unlike the open-local item, there is no file-name fallback, since the remote handler
            // is only built from a wrapper.
            if (fileItemWrapper == null)
            {
                return;
            }            

            FileItemOpenRemoteHandler handler = new FileItemOpenRemoteHandler(sccProviderPkg, fileItemWrapper, selection.ParentView);
            // The binding on the item ties OpenRemoteFile to this selection's handler and its
            // CanExecute.
            CommandBinding commandBinding = new CommandBinding(ShowFileCommands.OpenRemoteFile,
                                                                handler.CmdExecuted, handler.CmdCanExecute);
            ContributedMenuItem item = new ContributedMenuItem();
            item.Command = ShowFileCommands.OpenRemoteFile;
            item.Header = RepositoryBrowserResourceProvider.OpenRemoteFile;
            item.CommandBindings.Add(commandBinding);
            item.MenuGroup = MenuGroup.BEFORE_CUSTOM;
            // Relevance is 5 here, against 6 for open local and 7 and 9 for the show-files items.
            item.Relevance = 5;
            AutomationProperties.SetAutomationId(item, "RtcNet_OpenRemoteFileMenu");
            result.Add(item);
        }

    }
}
