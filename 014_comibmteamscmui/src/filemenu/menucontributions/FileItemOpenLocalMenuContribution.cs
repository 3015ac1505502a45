/*
 * Adds one "open local file" entry to a context menu when exactly one file-like item is selected.
 * The selection is first turned into a FileItemWrapper, whether it came from a sandbox item, a
 * file item or a symbolic link. A sandbox file whose conversion yields nothing falls back to its
 * full local path. The resulting FileItemOpenLocalHandler is bound to
 * ShowFileCommands.OpenLocalFile on the new menu item, so running the command reaches the handler
 * that holds this selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.ui.filemenu.handlers;
using com.ibm.team.filesystem.common.wrappers;
using System.IO;
using com.ibm.team.scm.ui.filebrowser;

using com.ibm.team.scm.ui.filebrowser.commands;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.filemenu.menucontributions
{
    /// <summary>
    /// context menu for opening local copy of indicated file (from history view, for example)
    /// </summary>
    class FileItemOpenLocalMenuContribution : MenuContribution
    {
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceProvider">provides access to runtime objects</param>
        public FileItemOpenLocalMenuContribution(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <remarks>
        /// @see IMenuable.createMenuItems()
        /// </remarks>
        public override void CreateMenuItems(Selection selections, ICollection<ContributedMenuItem> result)
        {
            // A null selection or more than one selected element adds nothing to result.
            if (selections == null || selections.Count != 1)
            {
                return;
            }

            FileItemWrapper fileWrapper = null;
            // sandboxWrapper is kept alongside fileWrapper so the path fallback below still works
            // when conversion to a FileItemWrapper fails.
            SandboxItemWrapper sandboxWrapper = null;
            var selected = selections.SelectedElements[0];
            if (selected is SandboxItemWrapper)
            {
                sandboxWrapper = selected as SandboxItemWrapper;
                FileSystemInfo fsHandle = sandboxWrapper.Handle;
                if (fsHandle is DirectoryInfo)
                {
                    // don't show for folders
                    return;
                }
                // If this conversion returns null, the item is opened by its full local path
                // instead.
                fileWrapper = SandboxItemWrapperConverter.GetFileItemWraper(selected as SandboxItemWrapper);
            }
            else if (selected is FileItemWrapper)
            {
                // used to show 'open' for files in ReportGenerator
                fileWrapper = selected as FileItemWrapper;
            }
            else if (selected is SymbolicLinkItemWrapper)
            {
                fileWrapper = (selected as SymbolicLinkItemWrapper).ConvertToFileItemWrapper();
            }

            // A FileItemWrapper is preferred over a path. Any other selected type, or a symbolic
            // link that converts to null, leaves both wrappers null and returns with no menu item.
            FileItemOpenLocalHandler fileItemOpenLocalHandler = null;
            if (fileWrapper != null)
            {
                fileItemOpenLocalHandler = new FileItemOpenLocalHandler(serviceProvider, fileWrapper, selections.ParentView);
            }
            else if (sandboxWrapper != null)
            {
                fileItemOpenLocalHandler = new FileItemOpenLocalHandler(serviceProvider, sandboxWrapper.Handle.FullName, selections.ParentView);
            }
            else
            {
                return;
            }

            // The binding is added to the menu item itself, so executing the command from this
            // item calls this handler instance and not some other binding for the same command.
            CommandBinding commandBinding = new CommandBinding(
                ShowFileCommands.OpenLocalFile,
                new ExecutedRoutedEventHandler(fileItemOpenLocalHandler.CmdExecuted),
                new CanExecuteRoutedEventHandler(fileItemOpenLocalHandler.CmdCanExecute));

            ContributedMenuItem miOpenLocal = new ContributedMenuItem();
            miOpenLocal.Command = ShowFileCommands.OpenLocalFile;
            miOpenLocal.Header = RepositoryBrowserResourceProvider.OpenLocalFile;
            miOpenLocal.CommandBindings.Add(commandBinding);
            miOpenLocal.MenuGroup = MenuGroup.TOP;
            miOpenLocal.Relevance = 6;
            // A fixed automation id lets UI automation tools find this menu item.
            AutomationProperties.SetAutomationId(miOpenLocal, "RtcNet_OpenLocalFileMenu");
            result.Add(miOpenLocal);
        }
    }
}
