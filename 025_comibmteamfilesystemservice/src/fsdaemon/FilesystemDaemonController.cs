using System;
using System.Collections;
using System.Net.Sockets;
using com.ibm.team.foundation.core.io;

namespace com.ibm.team.filesystem.service.fsdaemon
{
    /// <summary>
    /// Holds the notification channels that the client keeps open to the SCM daemons, one per
    /// sandbox. A sandbox whose channel is open and still connected is attached to a running daemon.
    /// </summary>
    internal sealed class FilesystemDaemonController
    {
        private static readonly FilesystemDaemonController defaultInstance = new FilesystemDaemonController();

        /// <summary>
        /// Keyed by sandbox path, found under any spelling of it.
        /// </summary>
        private readonly Hashtable channels = new Hashtable(new ResilientPathComparer());

        /// <summary>
        /// The details of the daemon at the other end of each channel, by sandbox path.
        /// </summary>
        private readonly Hashtable connectionInfos = new Hashtable(new ResilientPathComparer());

        internal static FilesystemDaemonController DefaultInstance
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Opens the channel to the daemon that serves the sandbox, in place of an earlier one.
        /// </summary>
        internal void OpenNotificationChannel(String sandbox, FSDaemonConnectionInfo connectionInfo)
        {
            TcpClient channel = new TcpClient(connectionInfo.BaseURI.Host, connectionInfo.Port);
            lock (channels)
            {
                CloseNotificationChannel(sandbox);
                channels[sandbox] = channel;
                connectionInfos[sandbox] = connectionInfo;
            }
        }

        internal void CloseNotificationChannel(String sandbox)
        {
            lock (channels)
            {
                TcpClient channel = channels[sandbox] as TcpClient;
                if (channel != null)
                {
                    channels.Remove(sandbox);
                    connectionInfos.Remove(sandbox);
                    channel.Close();
                }
            }
        }

        /// <summary>
        /// True when the sandbox's channel is open and its daemon has not closed it.
        /// </summary>
        internal bool HasActiveNotificationChannel(String sandbox)
        {
            lock (channels)
            {
                TcpClient channel = sandbox == null ? null : channels[sandbox] as TcpClient;
                if (channel == null)
                {
                    return false;
                }
                Socket socket = channel.Client;
                // A closed connection reads as readable with nothing to read.
                return socket != null && socket.Connected && !(socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0);
            }
        }

        /// <summary>
        /// The details of the running daemon that the sandbox's channel is open to; null when
        /// none is.
        /// </summary>
        internal FSDaemonConnectionInfo GetConnectionInfo(String sandbox)
        {
            lock (channels)
            {
                return HasActiveNotificationChannel(sandbox) ? connectionInfos[sandbox] as FSDaemonConnectionInfo : null;
            }
        }
    }
}
