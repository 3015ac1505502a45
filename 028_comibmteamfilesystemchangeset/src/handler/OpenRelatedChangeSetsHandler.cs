/*
 * Two command handlers open change sets in the explorer view using IDs passed as the command
 * parameter. OpenChangeSetItemHandler keeps an array of change set wrappers but reads only the
 * repository URL and workspace ID of the first; the IDs to show come from a string array
 * parameter. OpenRelatedChangeSetsHandler inherits this behavior and overrides execution to pass
 * OpenMode.LinkedGroup. Both report failures through ExceptionHandler, inherit an always-enabled
 * CmdCanExecute and mark every execution handled.
 */
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.filesystem.changeset.resources;
using com.ibm.team.filesystem.changeset.ui;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.common.wrappers;
using System;
using System.Windows.Input;






namespace com.ibm.team.filesystem.changeset.handler
{

    class OpenChangeSetItemHandler : BaseHandler
    {
        /// <summary>
        /// Must hold at least one element, since GetRepositoryURL and GetWorkspaceID both read
        /// index 0.
        /// </summary>
        protected readonly ChangeSetWrapper[] changeSetWrappers;
        protected readonly IChangeSetExplorerViewProvider changeSetExplorerPackage;

        public OpenChangeSetItemHandler(IChangeSetExplorerViewProvider changeSetExplorerPackage, ChangeSetWrapper[] changeSetWrapper)
        {
            this.changeSetExplorerPackage = changeSetExplorerPackage;
            this.changeSetWrappers = changeSetWrapper;
            
        }

        protected override string GetRepositoryURL()
        {
            return changeSetWrappers[0].RepositoryURL;
        }

        protected override string GetWorkspaceID()
        {
            return changeSetWrappers[0].WorkspaceId;
        }

        public override void CmdExecuted(Object sender, ExecutedRoutedEventArgs args)
        {
            try
            {

                // A parameter of any other type, including null, is ignored, but the event is
                // still marked handled below.
                if (args.Parameter is string[])
                {
                    string[] changeSetIDS = args.Parameter as String[];
                    ChangeSetExplorerView changeSetExplorerView = changeSetExplorerPackage.GetChangeSetExplorerView();
                    ShowChangeSets(GetRepositoryURL(), GetWorkspaceID(), changeSetIDS, changeSetExplorerView);
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.Handle(ChangeSetExplorerResources.ShowChangeset, ChangeSetExplorerResources.ErrorOpenChangesets, ex);
            }

            args.Handled = true;


        }

        public override void CmdCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            
            // Setting Handled stops the CanExecute query from routing further, so this answer is
            // final.
            args.CanExecute = true;
            args.Handled = true;
        }

        
    }

    class OpenRelatedChangeSetsHandler : OpenChangeSetItemHandler
    {
        public OpenRelatedChangeSetsHandler(IChangeSetExplorerViewProvider changeSetExplorerPackage, ChangeSetWrapper[] changeSetWrappers)
            : base(changeSetExplorerPackage, changeSetWrappers)
        {
        }

        public override void CmdExecuted(Object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                if (args.Parameter is string[])
                {
                    string[] changeSetIDS = args.Parameter as String[];
                    ChangeSetExplorerView changeSetExplorerView = changeSetExplorerPackage.GetChangeSetExplorerView();
                    // Unlike the base overload, LinkedGroup mode is passed so the IDs are shown as
                    // a linked group.
                    ShowChangeSets(GetRepositoryURL(), GetWorkspaceID(), changeSetIDS, ChangeSetConfigInput.OpenMode.LinkedGroup, changeSetExplorerView);
                }
            }
            catch (Exception ex)
            {
                // The error title differs from the base handler's ShowChangeset title.
                ExceptionHandler.Handle(ChangeSetExplorerResources.ShowChangeSetChanges, ChangeSetExplorerResources.ErrorOpenChangesets, ex);
            }

            args.Handled = true;
        }
    }
}
