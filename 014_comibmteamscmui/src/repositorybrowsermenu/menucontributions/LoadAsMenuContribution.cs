/*
 * Offers a "Load As" menu item when exactly one file, folder or symbolic link is selected in the
 * repository file browser and its component belongs to a workspace that is not a stream. The
 * handler is chosen by the wrapper's type: files and symbolic links use LoadFileAsHandler, with a
 * link first converted to a file wrapper, and folders use LoadFolderAsHandler. The chosen
 * handler's execute and can-execute methods are bound to ShowFileCommands.LoadAs on the item
 * itself. Any failed check returns early without adding anything.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.ui.filebrowser;
using com.ibm.team.scm.ui.filebrowser.commands;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.repositorybrowsermenu.handlers;
using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.scm.ui.repositorybrowsermenu.menucontributions {
    class LoadAsMenuContribution : MenuContribution {
        private readonly JazzSccProvider sccProviderPkg;

        #region Constructor
        public LoadAsMenuContribution(JazzSccProvider sccProviderPkg)
        {
            this.sccProviderPkg = sccProviderPkg;
        }
        #endregion

        #region API given to extenders
        public override void CreateMenuItems(Selection selection, System.Collections.Generic.ICollection<ContributedMenuItem> result) {

            //If not singleton selection or not a Wrapper.
            if ((selection == null) || (selection.Count != 1)) {
                // A null, empty or multiple selection adds nothing.
                return;
            }

            // as yields null for an element that is not a Wrapper, which the next check rejects.
            Wrapper selectedItem = selection.SelectedElements[0] as Wrapper;
            if (selectedItem == null) {
                return;
            }

            // Only the repository file browser gets this item; in every other view, nothing is added.
            if (selectedItem.ViewHint != WrapperViewContext.ATTACHMENT) {
                // The ATTACHMENT view hint is what marks an item as coming from the repository
                // file browser.
                return;
            }

            LoadAsHandler loadAsHandler = null;

            ComponentWrapper componentWrapper = null;

            // Any wrapper type not matched below leaves loadAsHandler null and exits at the next
            // check.
            if (selectedItem is FileItemWrapper) {
                loadAsHandler = new LoadFileAsHandler(this.sccProviderPkg,
                                                                                  selectedItem as FileItemWrapper,
                                                                                  selection.ParentView);
                componentWrapper = (selectedItem as FileItemWrapper).ComponentWrapper;
            }
            else if (selectedItem is FolderWrapper) {
                loadAsHandler = new LoadFolderAsHandler(sccProviderPkg,
                                                                            selectedItem as FolderWrapper,
                                                                            selection.ParentView);
                componentWrapper = (selectedItem as FolderWrapper).ComponentWrapper;
            }
            else if (selectedItem is SymbolicLinkItemWrapper) {
                // A symbolic link is converted to a file wrapper so it is loaded through the file
                // handler.
                loadAsHandler = new LoadFileAsHandler(this.sccProviderPkg,
                                                                                  (selectedItem as SymbolicLinkItemWrapper).ConvertToFileItemWrapper(),
                                                                                  selection.ParentView);
                componentWrapper = (selectedItem as SymbolicLinkItemWrapper).ComponentWrapper;
            }

            if (loadAsHandler == null) {
                return;
            }


            //Don't show the Load As command if the container is missing or is a stream.
            WorkspaceWrapper containerWrapper = null;
            if (componentWrapper != null) {
                containerWrapper = componentWrapper.WorkspaceWrapper;
            }

            // Both a missing workspace and a stream stop here, because neither can be the target
            // of the load.
            if ((containerWrapper == null) || (containerWrapper.IsStream)) {
                return;
            }

            // Binding on the menu item routes the LoadAs command to this selection's handler
            // rather than to any other binding.
            CommandBinding loadAsCommandBinding = new CommandBinding(
                                                       ShowFileCommands.LoadAs,
                                                                loadAsHandler.CmdExecuted,
                                                                loadAsHandler.CmdCanExecute);

            ContributedMenuItem loadAsMenuItem = new ContributedMenuItem();
            loadAsMenuItem.Command = ShowFileCommands.LoadAs;
            loadAsMenuItem.Header = RepositoryBrowserResourceProvider.LoadAs;
            loadAsMenuItem.Icon = SCMImageCollection.GetImage("load_as.gif");
            loadAsMenuItem.MenuGroup = MenuGroup.OpenActions;
            loadAsMenuItem.Relevance = 8;
            loadAsMenuItem.CommandBindings.Add(loadAsCommandBinding);

            // At most one item is added per call.
            result.Add(loadAsMenuItem);
        }
        #endregion
    }
}
