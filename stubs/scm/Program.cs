// Stand-in for the SCM command-line tool (scm.exe) that
// 025_comibmteamfilesystemservice/src/fsdaemon/FilesystemDaemon.cs starts. It is not the real tool:
// it knows only the two commands that class builds, and the login that its daemon uses.
//
//   scm [-nl <lang>] daemon start [<sandbox>] [-c <ms>] [-i <ms>] [-vmargs ...]
//       Listens on a free local port, writes "Port: <n>" and "Key: <key>" to the descriptor file
//       <sandbox>/.jazz5/.descriptors.dat and to standard output, and runs until it is stopped.
//       When the sandbox already has a daemon that answers, it names that daemon on standard
//       error and exits with 1. A sandbox folder that does not exist is an error (exit 2).
//   scm daemon stop <sandbox>
//       Reads the sandbox's descriptor and asks that daemon to stop ("stop <key>"); the daemon
//       removes the descriptor and exits.
//   scm login -r <repository URI> -u <user> -P <password>
//       Keeps the login for the repository (replacing one kept before) in ".jazz-scm/logins.txt"
//       beside the tool, one line a repository (URI TAB user TAB password); the client hands the
//       daemon no credentials, so the daemon logs in to a share's repository with the kept one.
//   While it runs, the daemon answers the sandbox's REST calls over HTTP on the same port
//   (DaemonService.cs).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace stubs.scm
{
    static class Program
    {
        private static readonly ManualResetEvent stopped = new ManualResetEvent(false);

        static int Main(string[] args)
        {
            int i = 0;
            if (i + 1 < args.Length && args[i] == "-nl")
            {
                i += 2;
            }
            if (i < args.Length && args[i] == "login")
            {
                return Login(args.Skip(i + 1).ToArray());
            }
            if (i + 1 >= args.Length || args[i] != "daemon")
            {
                Console.Error.WriteLine("Usage: scm [-nl <lang>] daemon start [<sandbox>] | daemon stop <sandbox> | login -r <uri> -u <user> -P <password>");
                return 3;
            }
            string command = args[i + 1];
            string sandbox = i + 2 < args.Length && !args[i + 2].StartsWith("-") ? args[i + 2] : null;
            if (command == "start")
            {
                return Start(sandbox);
            }
            if (command == "stop" && sandbox != null)
            {
                return Stop(sandbox);
            }
            Console.Error.WriteLine("Unknown daemon command: " + command);
            return 3;
        }

        static string LoginsPath
        {
            get { return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".jazz-scm"), "logins.txt"); }
        }

        /// <summary>Keeps the login of "-r uri -u user -P password" for the repository.</summary>
        static int Login(string[] options)
        {
            string[] login = new[] { "-r", "-u", "-P" }.Select(o => Array.IndexOf(options, o)).Select(n => n >= 0 && n + 1 < options.Length ? options[n + 1] : null).ToArray();
            if (login.Contains(null))
            {
                Console.Error.WriteLine("Usage: scm login -r <uri> -u <user> -P <password>");
                return 3;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(LoginsPath));
            string[] kept = File.Exists(LoginsPath) ? File.ReadAllLines(LoginsPath) : new string[0];
            File.WriteAllLines(LoginsPath, kept.Where(l => l.Split('\t')[0].TrimEnd('/') != login[0].TrimEnd('/')).Concat(new[] { string.Join("\t", login) }).ToArray());
            Console.Out.WriteLine("Kept the login for " + login[0]);
            return 0;
        }

        /// <summary>The kept login (URI, user, password) for the repository, or null.</summary>
        internal static string[] KeptLogin(string repositoryUrl)
        {
            return File.Exists(LoginsPath) ? File.ReadAllLines(LoginsPath).Select(l => l.Split('\t'))
                .FirstOrDefault(l => l[0].TrimEnd('/') == repositoryUrl.TrimEnd('/')) : null;
        }

        static string DescriptorPath(string sandbox)
        {
            return Path.Combine(Path.Combine(sandbox, ".jazz5"), ".descriptors.dat");
        }

        /// <summary>The port and key of the sandbox's daemon when it answers, else null.</summary>
        static string[] RunningDaemon(string sandbox)
        {
            string descriptor = DescriptorPath(sandbox);
            if (!File.Exists(descriptor))
            {
                return null;
            }
            string text = File.ReadAllText(descriptor);
            Match port = Regex.Match(text, @"^Port: (\d+)", RegexOptions.Multiline);
            Match key = Regex.Match(text, @"^Key: (\S+)", RegexOptions.Multiline);
            if (!port.Success || !key.Success)
            {
                return null;
            }
            try
            {
                using (new TcpClient("localhost", int.Parse(port.Groups[1].Value)))
                {
                    return new[] { port.Groups[1].Value, key.Groups[1].Value };
                }
            }
            catch (SocketException)
            {
                return null;
            }
        }

        static int Start(string sandbox)
        {
            if (sandbox != null && !Directory.Exists(sandbox))
            {
                Console.Error.WriteLine("The sandbox \"" + sandbox + "\" does not exist.");
                return 2;
            }
            string[] running = sandbox == null ? null : RunningDaemon(sandbox);
            if (running != null)
            {
                Console.Error.WriteLine("A daemon is already running for \"" + sandbox + "\".");
                Console.Error.WriteLine("Port: " + running[0]);
                Console.Error.WriteLine("Key: " + running[1]);
                return 1;
            }

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string key = Guid.NewGuid().ToString("N");
            string details = "Port: " + ((IPEndPoint)listener.LocalEndpoint).Port + Environment.NewLine
                             + "Key: " + key + Environment.NewLine;
            if (sandbox != null)
            {
                Directory.CreateDirectory(Path.Combine(sandbox, ".jazz5"));
                File.WriteAllText(DescriptorPath(sandbox), details);
            }
            Console.Out.Write(details);
            Console.Out.Flush();

            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    // The listener is closed by a stop request: exit once its answer is sent.
                    stopped.WaitOne();
                    return 0;
                }
                ThreadPool.QueueUserWorkItem(state => Serve((TcpClient)state, listener, sandbox, key), client);
            }
        }

        /// <summary>One connection: a line "stop &lt;key&gt;" ends the daemon; anything else is left unanswered.</summary>
        static void Serve(TcpClient client, TcpListener listener, string sandbox, string key)
        {
            using (client)
            {
                StreamReader reader = new StreamReader(client.GetStream());
                string line;
                try
                {
                    line = reader.ReadLine();
                }
                catch (IOException)
                {
                    return;
                }
                if (line != null && (line.StartsWith("GET ") || line.StartsWith("POST ")))
                {
                    if (sandbox != null)
                    {
                        new DaemonService(sandbox).Answer(line, reader, client.GetStream());
                    }
                    return;
                }
                if (line != "stop " + key)
                {
                    return;
                }
                listener.Stop();
                if (sandbox != null)
                {
                    File.Delete(DescriptorPath(sandbox));
                }
                StreamWriter writer = new StreamWriter(client.GetStream());
                writer.WriteLine("stopped");
                writer.Flush();
            }
            stopped.Set();
        }

        static int Stop(string sandbox)
        {
            string[] running = RunningDaemon(sandbox);
            if (running == null)
            {
                Console.Error.WriteLine("No daemon is running for \"" + sandbox + "\".");
                return 1;
            }
            using (TcpClient client = new TcpClient("localhost", int.Parse(running[0])))
            {
                StreamWriter writer = new StreamWriter(client.GetStream());
                writer.WriteLine("stop " + running[1]);
                writer.Flush();
                string answer = new StreamReader(client.GetStream()).ReadLine();
                if (answer != "stopped")
                {
                    Console.Error.WriteLine("The daemon for \"" + sandbox + "\" did not stop.");
                    return 1;
                }
            }
            Console.Out.WriteLine("Stopped the daemon for \"" + sandbox + "\".");
            return 0;
        }
    }
}
