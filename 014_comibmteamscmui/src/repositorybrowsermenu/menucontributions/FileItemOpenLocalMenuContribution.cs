/*
 * Offers Open Local File for a single selected file. The selection may be a FileItemWrapper or a
 * SandboxItemWrapper. A sandbox file is converted to a FileItemWrapper when possible; otherwise
 * the handler gets the sandbox file's full path. Directories and multi-element selections get no
 * item.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.ui.filebrowser;
using com.ibm.team.scm.ui.filebrowser.commands;
using com.ibm.team.scm.ui.repositorybrowsermenu.handlers;
using System.Windows.Automation;

namespace com.ibm.team.scm.ui.repositorybrowsermenu.menucontributions
{
    class FileItemOpenLocalMenuContribution : MenuContribution
    {
        private readonly JazzSccProvider sccProviderPkg;

        public FileItemOpenLocalMenuContribution(JazzSccProvider sccProviderPkg)
        {
            this.sccProviderPkg = sccProviderPkg;
        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            // Empty or multi-element selections add nothing to the result.
            if (selection == null || selection.Count != 1)
            {
                return;
            }

            FileItemWrapper fileItemWrapper = null;
            SandboxItemWrapper sandboxItemWrapper = null; 
            if (selection.SelectedElements[0] is SandboxItemWrapper)
            {
                sandboxItemWrapper = selection.SelectedElements[0] as SandboxItemWrapper;
                var fileSystemInfo = sandboxItemWrapper.Handle;
                // A sandbox directory has nothing to open, so no item is offered.
                if (fileSystemInfo is System.IO.DirectoryInfo)
                {
                    return;
                }
                
                // If the conversion gives null, the sandbox item's full path is used further down.
                fileItemWrapper = SandboxItemWrapperConverter.GetFileItemWraper(selection.SelectedElements[0] as SandboxItemWrapper);

            }
            else
            {
                fileItemWrapper = selection.SelectedElements[0] as FileItemWrapper;
            }

            // Prefers the wrapper, so the path can be resolved through its context or the sandbox.
            // The file-name handler uses the path as given. A selection that is neither kind ends
            // here with no item.
            FileItemOpenLocalHandler handler = null;
            if (fileItemWrapper != null)
            {
                handler = new FileItemOpenLocalHandler(sccProviderPkg, fileItemWrapper, selection.ParentView);
            }
            else if (sandboxItemWrapper != null)
            {
                handler = new FileItemOpenLocalHandler(sccProviderPkg, sandboxItemWrapper.Handle.FullName, selection.ParentView);
            }
            else
            {
                return;
            }

            // Bound on the item, so OpenLocalFile runs this handler for this selection.
            CommandBinding commandBinding = new CommandBinding(ShowFileCommands.OpenLocalFile,
                                                                handler.CmdExecuted, handler.CmdCanExecute);

            ContributedMenuItem item = new ContributedMenuItem();
            item.Command = ShowFileCommands.OpenLocalFile;
            item.Header = RepositoryBrowserResourceProvider.OpenLocalFile;
            item.CommandBindings.Add(commandBinding);
            item.MenuGroup = MenuGroup.BEFORE_CUSTOM;
            item.Relevance = 6;
            AutomationProperties.SetAutomationId(item, "RtcNet_OpenLocalFileMenu");
            result.Add(item);
        }
    }
}
