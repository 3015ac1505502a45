using System;

namespace com.ibm.team.filesystem.service.rest
{
    /// <summary>
    /// Consts relating to the debugging command application.
    /// </summary>
    public static class IDebugRestClientConsts
    {
        /// <summary>
        /// Type of the connections node. See <see cref="GetConnections"/>.
        /// </summary>
        public static string CTX_CONNECTIONS = "Connection";

        /// <summary>
        /// Type of the received requests node. See <see cref="GetReceivedRequests"/>.
        /// </summary>
        public static string CTX_REQUEST_RECEIVED = "Received Request";

        /// <summary>
        /// Type of a notification node.
        /// </summary>
        public static string CTX_NOTIFICATION = "Notification";

        /// <summary>
        /// Type of a closed connection node or a instance of something like a request or command that was a Closed status.
        /// </summary>
        public static string STAT_CLOSED = "Closed";

        /// <summary>
        /// Type of a open connection node or a instance of something like a request or command that was a Opened status.
        /// </summary>
        public static string STAT_OPENED = "Opened";
    }
}
