/*
 * Checks the sync cache's per-file status for a daemon with one component at "Core" and a single
 * local change, a.cs. Of the four files written, the two inside Core are shared, and of those only
 * a.cs is outgoing. The file at the sandbox root and the file outside the sandbox are neither
 * shared nor outgoing.
 */
using System;
using System.IO;
using System.Linq;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.operationrunner;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.filesystem.syncstatus
{
    /// <summary>
    /// The state of the sandbox's files in the sync cache, which the source control provider's
    /// glyphs read, for a sandbox whose daemon is the stand-in (stubs/RepositoryServer/SandboxDaemon.cs).
    /// </summary>
    [Collection("repository")]
    public class SyncStatusSharedTests : IDisposable
    {
        private readonly ScmSandbox scmSandbox = new ScmSandbox();
        private readonly string sandbox;
        private readonly SandboxDaemon daemon;

        public SyncStatusSharedTests()
        {
            sandbox = scmSandbox.Sandbox;
            Directory.CreateDirectory(Path.Combine(sandbox, "Core"));
            daemon = new SandboxDaemon(sandbox);
            daemon.AddWorkspace("https://repository.example/jazz/", "_ws", "Dana's workspace", "_stream");
            daemon.AddComponent("_ws", "_core", "Core");
            daemon.AddLocalChange("_ws", "_core", "_a", "/Core/a.cs");
        }

        public void Dispose()
        {
            daemon.Dispose();
            scmSandbox.Dispose();
        }

        [Fact]
        public void AFileOutsideEveryShareIsNotSharedBesideTheSharedOnes()
        {
            // The last file lies in the sandbox tool's root, outside the sandbox folder itself.
            string[] paths = { Path.Combine(sandbox, "Core", "a.cs"), Path.Combine(sandbox, "Core", "b.cs"), Path.Combine(sandbox, "App.sln"), Path.Combine(scmSandbox.Root, "notes.txt") };
            foreach (string path in paths)
            {
                File.WriteAllText(path, "text");
            }
            // The sandbox is registered only after all four files have been written.
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());

            Assert.Equal(new[] { "True True", "True False", "False False", "False False" },
                paths.Select(SyncCache.Instance.GetSyncStatus).Select(s => s.Shared + " " + s.Outgoing));
        }
    }
}
