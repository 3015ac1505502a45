/*
 * Carries the result of the connection page's input check to the handlers of its three events. It
 * holds an error id and the message to show, which is null with NO_ERROR.
 */
using System;

namespace com.ibm.team.process.ui.authentication
{
    /// <summary>
    /// What the connection page found wrong with its input, or NO_ERROR.
    /// </summary>
    public enum RepositoryConnectionPageErrorID
    {
        NO_ERROR,
        SERVER_URI_INVALID,
        SERVER_URI_ALREADY_SPECIFIED,
        NOT_AN_ALLOWABLE_SERVER,
        INVALID_API_TRANSPORT_PATTERN,
        SERVER_URI_DNS_LOOKUP_FAILED,
        /// <summary>
        /// Comes with the page's Unset event rather than its Error event.
        /// </summary>
        USER_ID_NOT_SPECIFIED
    }

    public class RepositoryConnectionPageEventArgs : EventArgs
    {
        public readonly RepositoryConnectionPageErrorID id;
        public readonly String message;

        public RepositoryConnectionPageEventArgs(RepositoryConnectionPageErrorID id, String message)
        {
            this.id = id;
            this.message = message;
        }
    }
}
