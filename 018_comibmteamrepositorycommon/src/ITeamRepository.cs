/*
 * Declares the contract for a connection to one team repository server: its id, login and error
 * state, error message, connection settings and server information, plus calls to log in,
 * reauthenticate, log out and invalidate. Login takes an ILoginHandler, whose own contract decides
 * whether the user is challenged again after a failed attempt. Proxy challenges go to a separate
 * handler registered through SetProxyAuthenticationHandler.
 */
namespace com.ibm.team.repository.common {
    using com.ibm.team.foundation.core.operationrunner;

    public interface ITeamRepository {

        string RepositoryId { get; set; }

        TeamRepositoryState State { get; set; }

        TeamRepositoryErrorState ErrorState { get; set; }

        string ErrorMessage { get; set; }

        TeamRepositoryConnectionInfo ConnectionInfo { get; set; }

        ServerInformation ServerInfo { get; set; }

        void Login(ILoginHandler loginHandler);

        void Login(ILoginHandler loginHandler, IProgressMonitor monitor);

        void SetProxyAuthenticationHandler(IProxyAuthenticationHandler proxyAuthHandler);

        void CancelLogin();

        bool CanReauthenticate();

        /**
         * Re-authenticates to the server when authentication is lost by the client.
         */
        void ReAuthenticate();

        void Logout();

        void InvalidateRepository();

        bool IsARenamedRepository();
    }

    /// <summary>
    /// Login progress values, declared in order: STATE_LOGIN_PHASE_1 falls between STATE_LOGGING_IN
    /// and STATE_LOGGED_IN.
    /// </summary>
    public enum TeamRepositoryState {
        STATE_INITIAL, STATE_LOGGING_IN, STATE_LOGIN_PHASE_1, STATE_LOGGED_IN, STATE_LOGGING_OUT, STATE_LOGGED_OUT
    }


    public enum TeamRepositoryErrorState {
        ERROR_STATE_NONE, ERROR_STATE_IO, ERROR_STATE_AUTH, ERROR_STATE_AUTH_REQUIRED, ERROR_STATE_CLIENT_SERVER_VERSION_MISMATCH, ERROR_STATE_DAEMON_IO, ERROR_STATE_PROXY_AUTH_REQUIRED, ERROR_STATE_PROXY_AUTH, INVALID_RENAMED, MAPPING_CHANGED
    }

    public enum RepositoryParseResult {
        INVALID_URI, INVALID_HOST_PART, NO_ERROR
    }
}
