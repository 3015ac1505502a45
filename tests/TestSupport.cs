using System;
using System.IO;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.operationrunner;

namespace Tests
{
    /// <summary>
    /// A temporary folder holding an empty sandbox folder and the stand-in scm.exe (stubs/scm) in
    /// "3rd Party/scmtools/eclipse", where the client's install registry points while it lives.
    /// The registry is one for the process: a test that uses this runs in the "repository"
    /// collection (or in one that runs alone).
    /// </summary>
    public sealed class ScmSandbox : IDisposable
    {
        private readonly IInstallRegistryProvider previousRegistry = ClientEnvironment.CurrentApplicationInstallRegistry;

        public readonly string Root = Path.Combine(Path.GetTempPath(), "scm-" + Guid.NewGuid().ToString("N"));
        public readonly string Sandbox;
        public readonly string ScmExe;

        public ScmSandbox(string sandboxName = "sandbox")
        {
            Sandbox = Path.Combine(Root, sandboxName);
            Directory.CreateDirectory(Sandbox);
            string eclipse = Path.Combine(Root, "3rd Party", "scmtools", "eclipse");
            Directory.CreateDirectory(eclipse);
            ScmExe = Path.Combine(eclipse, "scm.exe");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scm.exe"), ScmExe);
            ClientEnvironment.CurrentApplicationInstallRegistry = new InstallRegistry(Path.Combine(Root, "3rd Party"));
        }

        /// <summary>
        /// Leaves the sandbox if it is the current one, stops its daemon, points the install
        /// registry back and deletes the folder (an in-process daemon stand-in is disposed first).
        /// </summary>
        public void Dispose()
        {
            if (FilesystemClient.DefaultInstance.CurrentSandbox == Sandbox)
            {
                SyncCache.Instance.SetCurrentCopyFileArea(null, new NullProgressMonitor());
            }
            FilesystemClient.DefaultInstance.StopDaemon(Sandbox, null);
            ClientEnvironment.CurrentApplicationInstallRegistry = previousRegistry;
            Directory.Delete(Root, true);
        }

        private class InstallRegistry : IInstallRegistryProvider
        {
            public InstallRegistry(string thirdPartyFolder) { ThirdPartyFolderPath = thirdPartyFolder; }
            public string InstallRegKey { get { return null; } }
            public string InstallPath { get { return null; } }
            public string ThirdPartyFolderPath { get; private set; }
            public string InstallBinPath { get { return null; } }
            public string JREBinPath { get { return null; } }
            public string HelpPath { get { return null; } }
        }
    }
}
