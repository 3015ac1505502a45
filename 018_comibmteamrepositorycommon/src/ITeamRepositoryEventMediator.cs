/*
 * Publishes repository lifecycle notifications: addition, id change and removal, each login stage
 * from logging in through phase one to logged in, login failure or cancellation, the moments
 * before and after logout, and connection property changes. All events carry
 * RepositoryOperationEventArgs except ServerRenamed, which carries ServerRenamedEventArgs.
 */
namespace com.ibm.team.repository.common {
    using System;

    public interface ITeamRepositoryEventMediator
    {
        event EventHandler<RepositoryOperationEventArgs> RepositoryAdded;
        event EventHandler<RepositoryOperationEventArgs> RepositoryIdChanged;
        event EventHandler<RepositoryOperationEventArgs> RepositoryRemoved;
        event EventHandler<RepositoryOperationEventArgs> RepositoryLoggingIn;
        event EventHandler<RepositoryOperationEventArgs> RepositoryLogInPhase1;
        event EventHandler<RepositoryOperationEventArgs> RepositoryLoggedIn;
        event EventHandler<RepositoryOperationEventArgs> RepositoryLoginError;
        event EventHandler<RepositoryOperationEventArgs> RepositoryLoginCanceled;
        event EventHandler<RepositoryOperationEventArgs> RepositoryAboutToLogout;
        event EventHandler<RepositoryOperationEventArgs> RepositoryLoggedOut;
        event EventHandler<RepositoryOperationEventArgs> RepositoryConnectionPropertiesChanged;
        event EventHandler<ServerRenamedEventArgs> ServerRenamed;
    }

}
