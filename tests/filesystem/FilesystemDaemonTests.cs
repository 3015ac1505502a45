/*
 * Runs the filesystem daemon through its start, lookup and stop paths against a sandbox folder
 * that ScmSandbox sets up and tears down. Each test starts daemons through Started, which records
 * them so Dispose stops every one before the sandbox is disposed. A daemon's liveness is checked
 * by opening a TCP connection to the port in its connection info. The client tests go through
 * FilesystemClient.DefaultInstance instead, so they stop their own daemons in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.service.fsdaemon;
using Xunit;

namespace Tests.filesystem
{
    /// <summary>
    /// Starts, finds and stops the SCM daemon through FilesystemDaemon, with the stand-in scm.exe
    /// (stubs/scm) in a third-party folder under a temp folder that the install registry points at.
    /// </summary>
    [Collection("repository")]
    public class FilesystemDaemonTests : IDisposable
    {
        /// <summary>
        /// One ScmSandbox per test instance supplies the sandbox folder, its root folder and the
        /// path of the tool that the tests can delete.
        /// </summary>
        private readonly ScmSandbox tool = new ScmSandbox("my sandbox");
        /// <summary>
        /// Every daemon Started creates is listed here, even if its start then fails, so Dispose
        /// still stops it.
        /// </summary>
        private readonly List<FilesystemDaemon> daemons = new List<FilesystemDaemon>();
        private readonly string sandbox;

        public FilesystemDaemonTests()
        {
            sandbox = tool.Sandbox;
        }

        public void Dispose()
        {
            // Each daemon is stopped before tool.Dispose runs.
            daemons.ForEach(d => d.Stop(null));
            tool.Dispose();
        }

        /// <summary>
        /// The daemon is added to the list before Start, so a daemon whose start throws is still
        /// stopped in Dispose.
        /// </summary>
        private FilesystemDaemon Started(string path)
        {
            FilesystemDaemon daemon = new FilesystemDaemon(path);
            daemons.Add(daemon);
            daemon.Start(null);
            return daemon;
        }

        /// <summary>
        /// True only if a TCP connection to the daemon's port on localhost opens. The connection is
        /// closed at once, and a refused connection gives false.
        /// </summary>
        private static bool Answers(FSDaemonConnectionInfo info)
        {
            try
            {
                using (new TcpClient("localhost", info.Port)) { return true; }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void StartRunsADaemonForTheSandbox()
        {
            FSDaemonConnectionInfo info = Started(sandbox).ConnectionInfo;

            Assert.True(Answers(info));
            // The key the new daemon reports must match the connection information DaemonUtils
            // finds for the same sandbox.
            Assert.Equal(info.Key, DaemonUtils.GetDaemonConnectionInformation(sandbox, null).Key);
        }

        [Fact]
        public void StartFindsTheDaemonAlreadyRunningForTheSandbox()
        {
            FSDaemonConnectionInfo first = Started(sandbox).ConnectionInfo;

            // A second Start for the same sandbox attaches to the running daemon, so port and key
            // are unchanged.
            FSDaemonConnectionInfo second = Started(sandbox).ConnectionInfo;

            Assert.Equal(first.Port, second.Port);
            Assert.Equal(first.Key, second.Key);
        }

        [Fact]
        public void StopEndsTheDaemon()
        {
            FilesystemDaemon daemon = Started(sandbox);
            FSDaemonConnectionInfo info = daemon.ConnectionInfo;

            daemon.Stop(null);

            // After Stop the daemon has no connection info, its port refuses connections, and
            // DaemonUtils finds nothing for the sandbox.
            Assert.Null(daemon.ConnectionInfo);
            Assert.False(Answers(info));
            Assert.Null(DaemonUtils.GetDaemonConnectionInformation(sandbox, null));
        }

        /// <summary>
        /// The client keeps one daemon a sandbox: asked again, it finds its daemon running, and
        /// stopping one sandbox's daemon ends that daemon only.
        /// </summary>
        [Fact]
        public void TheClientFindsTheDaemonItStartedRunningAndStopsIt()
        {
            string other = Path.Combine(tool.Root, "other");
            Directory.CreateDirectory(other);
            // DefaultInstance is shared beyond this test, so the finally block stops both daemons
            // even when an assertion fails.
            FilesystemClient client = FilesystemClient.DefaultInstance;
            try
            {
                client.GetDaemonRestService(sandbox);
                client.GetDaemonRestService(other);
                FSDaemonConnectionInfo info = DaemonUtils.GetDaemonConnectionInformation(sandbox, null);
                Assert.True(client.IsDaemonRunning(sandbox));

                client.GetDaemonRestService(sandbox);
                // An unchanged key shows that the repeated request reused the running daemon
                // rather than starting another.
                Assert.Equal(info.Key, DaemonUtils.GetDaemonConnectionInformation(sandbox, null).Key);
                client.StopDaemon(sandbox, null);

                Assert.False(client.IsDaemonRunning(sandbox));
                Assert.False(Answers(info));
                // Stopping the sandbox's daemon leaves the daemon of the other folder running.
                Assert.True(client.IsDaemonRunning(other));
            }
            finally
            {
                client.StopDaemon(sandbox, null);
                client.StopDaemon(other, null);
            }
        }

        /// <summary>
        /// A tool that exits at once (here: the sandbox folder is missing) fails the start with
        /// its error as soon as it has exited, not after the whole polling time.
        /// </summary>
        [Fact]
        public void AToolThatExitsAtStartFailsAtOnceWithItsError()
        {
            Stopwatch watch = Stopwatch.StartNew();

            FSDaemonConnectionException e = Assert.Throws<FSDaemonConnectionException>(() => new FilesystemDaemon(Path.Combine(tool.Root, "missing")).Start(null));

            Assert.Contains("does not exist", e.Message);
            // The 30-second bound only separates an early failure from one that waits out the
            // whole polling time.
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), watch.Elapsed.ToString());
        }

        [Fact]
        public void MissingToolFailsNamingItsPath()
        {
            File.Delete(tool.ScmExe);

            // The constructor itself throws once the tool is deleted, before any Start, and the
            // message names the tool's relative path.
            FSDaemonConnectionException e = Assert.Throws<FSDaemonConnectionException>(() => new FilesystemDaemon(sandbox));
            Assert.Contains(Path.Combine("scmtools", "eclipse", "scm.exe"), e.Message);
        }
    }
}
