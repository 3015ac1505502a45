/*
 * Offers an Annotate item in a context menu for a single selected file. CreateMenuItems turns the
 * selected element into a FileItemWrapper, by conversion for a sandbox item or by cast otherwise.
 * It looks up the repository through the default TeamRepositoryClient by the wrapper's repository
 * URL. It then builds an AnnotateCommandHandler from the parent view, the wrapper, the repository
 * and two flags, and that handler's execute and can-execute callbacks back the command binding.
 */
using System.Collections.Generic;
using System.Windows.Input;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.resources;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.scm.ui.menucontributions
{
    public class AnnotateMenuContribution : MenuContribution
    { 
        private readonly Package package;

        public AnnotateMenuContribution(Package package)
        {
            this.package = package;
        }

        public override void CreateMenuItems(com.ibm.team.foundation.ui.registry.Selection selection, ICollection<ContributedMenuItem> result)
        {
            // An empty selection or several selected elements add no item.
            if (selection == null || selection.Count != 1)
                return;

            bool isFile = true;
            FileItemWrapper wrapper = null;

            if (selection.SelectedElements[0] is SandboxItemWrapper)
            {
                var obj = (selection.SelectedElements[0] as SandboxItemWrapper).Handle;
                // Folders on disk get no Annotate item.
                if (obj is System.IO.DirectoryInfo)
                    return;

                var sitem = selection.SelectedElements[0] as SandboxItemWrapper;
                wrapper = SandboxItemWrapperConverter.GetFileItemWraper(sitem);
                // A symbolic link is passed as not a file, whatever its target.
                isFile = !sitem.IsSymLink && sitem.IsFile;
            }
            else
                wrapper = selection.SelectedElements[0] as FileItemWrapper;

            if (wrapper != null)
            {
                var repo = GetRepository(wrapper);
                // If the default client has no repository for the wrapper's URL, no item is added.
                if (repo == null)
                    return;

                bool isRemoteFile = IsRemoteFile(wrapper);
                var annotateHandler = new AnnotateCommandHandler(selection.ParentView, wrapper, repo, isRemoteFile, isFile);

                var bind = new CommandBinding(ScmUICommands.Annotate, annotateHandler.CmdExecuted, annotateHandler.CmdCanExecute);
                var item = new ContributedMenuItem { Command = ScmUICommands.Annotate, Header = ScmUIResources.Annotate_Menu, CommandBindings = { bind }, MenuGroup = MenuGroup.Edit, Relevance = 9};

                result.Add(item);
            }

        }

        private bool IsRemoteFile(FileItemWrapper wrapper)
        {
            var viewContext = wrapper.ViewHint;
            // Only wrappers created for the change set explorer view count as remote, and every
            // other view hint gives false.
            if (viewContext == WrapperViewContext.CHANGESET_EXPLORER && viewContext != null)
                return true;
            else
                return false;
        }

        private ITeamRepository GetRepository(FileItemWrapper wrapper)
        {
            return TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);
        }
    }
}
