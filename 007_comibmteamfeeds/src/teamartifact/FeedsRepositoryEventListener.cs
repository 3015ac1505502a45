/*
 * Relays repository and project-area events to the default FeedManager. The constructor subscribes
 * the handlers to the team repository mediator, the process event mediator and the feeds event
 * mediator, and each handler forwards the repository or project areas from its event args. Login
 * and logout also update the ConnectionManager, and they notify the FeedManager only when the
 * repository's state matches the event.
 */
using System;
using com.ibm.team.feeds;
using com.ibm.team.feeds.impl;
using com.ibm.team.feeds.utils;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.process.common.events;
using com.ibm.team.feeds.events;

namespace com.ibm.team.feeds.teamartifact
{
    public class FeedsRepositoryEventListener
    {
        public FeedsRepositoryEventListener()
        {
            ITeamRepositoryEventMediator TeamRepoEventMediator = TeamPlatform.GetTeamRepositoryEventMediator();
            IProcessEventMediator processEventMediator = ProcessEventMediator.DefaultInstance;
            FeedsEventMediator mediator = FeedsEventMediator.DefaultInstance;

            TeamRepoEventMediator.RepositoryAdded += new EventHandler<RepositoryOperationEventArgs>(RepositoryAdded);
            TeamRepoEventMediator.RepositoryLoggedIn += new EventHandler<RepositoryOperationEventArgs>(RepositoryLoggedIn);
            TeamRepoEventMediator.RepositoryLoggedOut += new EventHandler<RepositoryOperationEventArgs>(RepositoryLoggedOut);
            TeamRepoEventMediator.RepositoryRemoved += new EventHandler<RepositoryOperationEventArgs>(RepositoryRemoved);
            // Disconnects come from the process mediator, while connects, on the next line, come
            // from the feeds mediator.
            processEventMediator.ProjectAreaDisconnected += new EventHandler<ProjectAreaOperationEventArgs>(ProjectAreaDisconnected);
            // Through these handlers the mediators hold references to this listener, which keeps
            // it alive as long as they are.
            mediator.ProjectAreaConnected += new EventHandler<ProjectAreaOperationEventArgs>(ProjectAreaConnected);
        }

        private void RepositoryAdded(object sender, RepositoryOperationEventArgs e)
        {
            ITeamRepository repository = e.repository;
            FeedManager.getDefault().OnNewRepository(repository);

        }

        private void RepositoryLoggedIn(object sender, RepositoryOperationEventArgs e)
        {
            // The repository is added to ConnectionManager whatever its state; OnLogin runs only
            // if the state is STATE_LOGGED_IN when the event is handled.
            ConnectionManager.DefaultInstance.AddRepository(e.repository);
            if (e.repository.State == TeamRepositoryState.STATE_LOGGED_IN)
            {
                FeedManager.getDefault().OnLogin(e.repository);
            }

        }

        private void RepositoryLoggedOut(object sender, RepositoryOperationEventArgs e)
        {

            // Mirrors login: removal from ConnectionManager is unconditional, and OnLogout needs
            // STATE_LOGGED_OUT.
            ConnectionManager.DefaultInstance.RemoveRepository(e.repository);
            if (e.repository.State == TeamRepositoryState.STATE_LOGGED_OUT)
            {
                FeedManager.getDefault().OnLogout(e.repository);
            }
        }

        private void RepositoryRemoved(object sender, RepositoryOperationEventArgs e)
        {
            FeedManager.getDefault().OnDeleteRepository(e.repository);
        }

        private void ProjectAreaConnected(object sender, ProjectAreaOperationEventArgs e)
        {
            // Passes every project area carried by the event in one call.
            FeedManager.getDefault().OnConnectProjectArea(e.GetProjectAreas());
        }

        private void ProjectAreaDisconnected(object sender, ProjectAreaOperationEventArgs e)
        {
            FeedManager.getDefault().OnDisconnectProjectArea(e.GetProjectAreas());
        }

    }
}
