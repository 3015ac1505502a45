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
        private readonly string root = Path.Combine(Path.GetTempPath(), "glyph-" + Guid.NewGuid().ToString("N"));
        private readonly string sandbox;
        private readonly SandboxDaemon daemon;

        public SyncStatusSharedTests()
        {
            sandbox = Path.Combine(root, "sandbox");
            Directory.CreateDirectory(Path.Combine(sandbox, "Core"));
            string eclipse = Path.Combine(root, "3rd Party", "scmtools", "eclipse");
            Directory.CreateDirectory(eclipse);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scm.exe"), Path.Combine(eclipse, "scm.exe"));
            ClientEnvironment.CurrentApplicationInstallRegistry = new ThirdPartyFolder(Path.Combine(root, "3rd Party"));
            daemon = new SandboxDaemon(sandbox);
            daemon.AddWorkspace("https://repository.example/jazz/", "_ws", "Dana's workspace", "_stream");
            daemon.AddComponent("_ws", "_core", "Core");
            daemon.AddLocalChange("_ws", "_core", "_a", "/Core/a.cs");
        }

        public void Dispose()
        {
            SyncCache.Instance.SetCurrentCopyFileArea(null, new NullProgressMonitor());
            FilesystemClient.DefaultInstance.StopDaemon(sandbox, null);
            daemon.Dispose();
            Directory.Delete(root, true);
        }

        private class ThirdPartyFolder : IInstallRegistryProvider
        {
            public ThirdPartyFolder(string path) { ThirdPartyFolderPath = path; }
            public string InstallRegKey { get { return null; } }
            public string InstallPath { get { return null; } }
            public string ThirdPartyFolderPath { get; private set; }
            public string InstallBinPath { get { return null; } }
            public string JREBinPath { get { return null; } }
            public string HelpPath { get { return null; } }
        }

        [Fact]
        public void AFileOutsideEveryShareIsNotSharedBesideTheSharedOnes()
        {
            string[] paths = { Path.Combine(sandbox, "Core", "a.cs"), Path.Combine(sandbox, "Core", "b.cs"), Path.Combine(sandbox, "App.sln"), Path.Combine(root, "notes.txt") };
            foreach (string path in paths)
            {
                File.WriteAllText(path, "text");
            }
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());

            Assert.Equal(new[] { "True True", "True False", "False False", "False False" },
                paths.Select(SyncCache.Instance.GetSyncStatus).Select(s => s.Shared + " " + s.Outgoing));
        }
    }
}
