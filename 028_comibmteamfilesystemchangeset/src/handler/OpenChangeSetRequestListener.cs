/*
 * Opens a change set in the explorer whenever the shared MergeGapEventMediator raises a change set
 * open event. The event's wrapper supplies the repository URL, the workspace ID and one change set
 * ID for BaseHandler.ShowChangeSets.
 */
using com.ibm.team.filesystem.changeset.handler;
using com.ibm.team.filesystem.changeset.ui;
using com.ibm.team.filesystem.ui.events;
using com.ibm.team.scm.common.wrappers;
using System;

namespace com.ibm.team.filesystem.changeset.handler
{

    public class OpenChangeSetRequestListener
    {

        private IChangeSetExplorerViewProvider changeExplorerViewprovider;
        public OpenChangeSetRequestListener(IChangeSetExplorerViewProvider ceViewProvider)
        {
            changeExplorerViewprovider = ceViewProvider;

            // Subscribing to the default mediator instance means the mediator's event keeps a
            // reference to this listener.
            MergeGapEventMediator.DefaultInstance.ChangeSetOpenEventHandler += OpenChangeSet;
        }

        void OpenChangeSet(object sender, OpenChangeSetEventArgs args)
        {
            // The view is fetched from the provider on each event rather than cached at
            // construction.
            ChangeSetExplorerView changeSetExplorerView = changeExplorerViewprovider.GetChangeSetExplorerView();
            ChangeSetWrapper changeSetWrapper = args.ChangeSet;
            BaseHandler.ShowChangeSets(
                changeSetWrapper.RepositoryURL,
                changeSetWrapper.WorkspaceId,
                new String[] { changeSetWrapper.ChangeSetId }, changeSetExplorerView);
        }
    }
}
