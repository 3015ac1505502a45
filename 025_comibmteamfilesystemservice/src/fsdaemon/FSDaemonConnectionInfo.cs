using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace com.ibm.team.filesystem.service.fsdaemon
{
    /// <summary>
    /// How to reach a running SCM daemon: the local port it listens on and the key that its
    /// clients present. The daemon names both on lines of their own ("Port: 1234", "Key: abc"), on
    /// its output when it starts, on its error output when the sandbox already has a daemon, and
    /// in the sandbox's descriptor file.
    /// </summary>
    internal class FSDaemonConnectionInfo
    {
        private static readonly Regex PORT = new Regex(@"^\s*Port:\s*(\d+)\s*$", RegexOptions.Multiline);
        private static readonly Regex KEY = new Regex(@"^\s*Key:\s*(\S+)\s*$", RegexOptions.Multiline);

        private FSDaemonConnectionInfo(int port, String key)
        {
            Port = port;
            Key = key;
            BaseURI = new Uri(String.Format(CultureInfo.InvariantCulture, "http://localhost:{0}/", port));
        }

        internal int Port { get; private set; }

        internal String Key { get; private set; }

        /// <summary>
        /// The address of the daemon's services on this machine.
        /// </summary>
        internal Uri BaseURI { get; private set; }

        /// <summary>
        /// The details that a starting daemon printed; null until both the port and the key are there.
        /// </summary>
        internal static FSDaemonConnectionInfo CreateFromCommandOutput(String output)
        {
            return Parse(output);
        }

        /// <summary>
        /// The details of the daemon that already runs for the sandbox, as the error output of a
        /// refused start names it; null when the error output names none.
        /// </summary>
        internal static FSDaemonConnectionInfo CreateFromErrorOutput(String errorOutput)
        {
            return Parse(errorOutput);
        }

        private static FSDaemonConnectionInfo Parse(String text)
        {
            Match port = PORT.Match(text ?? String.Empty);
            Match key = KEY.Match(text ?? String.Empty);
            int number;
            if (!port.Success || !key.Success
                || !Int32.TryParse(port.Groups[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out number))
            {
                return null;
            }
            return new FSDaemonConnectionInfo(number, key.Groups[1].Value);
        }

        public override String ToString()
        {
            return BaseURI.ToString();
        }
    }
}
