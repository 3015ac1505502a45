/*
 * Tests the SCM UI library's helpers that work outside a view. IgnoreUnignoreUtility writes ignore
 * rules into per-folder ignore files of a temporary sandbox. The new-workspace and new-stream jobs
 * and the lock check run against a RepositoryServer, CopyFileAreaUtils hands out the shared copy
 * file area, and FilesystemUtil calls are answered by a SandboxDaemon. Each fixture builds its own
 * directories or servers in the constructor and tears them down in Dispose. Classes that touch
 * process-wide singletons such as FilesystemClient.DefaultInstance, SyncCache.Instance or the
 * platform client join the "repository" collection, so xUnit runs them one at a time. Assertions
 * mostly read back what was sent: the JSON of the last matching request, or the files left on
 * disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.process.common;
using com.ibm.team.repository;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.util;
using com.ibm.team.scm.ui.wizards.newrepositoryworkspace;
using com.ibm.team.scm.ui.wizards.newstream;
using Newtonsoft.Json.Linq;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.scm.ScmUILibrary
{
    /// <summary>
    /// Ignoring and unignoring files of a sandbox through the library's ignore windows and
    /// IgnoreUnignoreUtility: the rules and the .jazzignore files they are kept in.
    /// </summary>
    public class IgnoreTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a fresh directory; the "N" format gives 32 hex digits with no
        /// dashes.
        /// </summary>
        private readonly string sandbox = Path.Combine(Path.GetTempPath(), "ignore-" + Guid.NewGuid().ToString("N"));
        private readonly string share;
        private readonly string src;

        public IgnoreTests()
        {
            share = Path.Combine(sandbox, "share");
            src = Path.Combine(share, "src");
            // This builds sandbox/share/src/sub in one call; share is the root handed to
            // CreateIgnoreFiles and RulesIgnoring.
            Directory.CreateDirectory(Path.Combine(src, "sub"));
        }

        public void Dispose()
        {
            // The delete is recursive, so it also removes the ignore files the tests wrote.
            Directory.Delete(sandbox, true);
        }

        /// <summary>
        /// This method hides System.IO.File inside the class, which is why the tests spell out
        /// System.IO.File; File("sub", "b.class") writes src/sub/b.class and returns its path.
        /// </summary>
        private string File(params string[] path)
        {
            string file = Path.Combine(new[] { src }.Concat(path).ToArray());
            System.IO.File.WriteAllText(file, "x");
            return file;
        }

        private void Ignore(string file, bool byExtension, bool recursive)
        {
            // With byExtension a.class becomes the rule *.class instead of its name; recursive
            // widens the rule from its own folder to every folder below it.
            List<Pattern> patterns = IgnoreUnignoreUtility.PatternsFor(sandbox, new[] { file }, byExtension, recursive);
            // The rules are written into the ignore files under share, replacing what those files
            // held.
            IgnoreUnignoreUtility.CreateIgnoreFiles(new Collection<Pattern>(patterns), new[] { share });
        }

        [Fact]
        public void IgnoringAFileByItsExtensionWritesTheRuleIntoTheJazzignoreOfItsFolder()
        {
            string file = File("a.class");
            // Asks for a rule by extension, local to the file's folder.
            List<Pattern> patterns = IgnoreUnignoreUtility.PatternsFor(sandbox, new[] { file }, true, false);

            IgnoreUnignoreUtility.CreateIgnoreFiles(new Collection<Pattern>(patterns), new[] { share });

            // The rule the daemon is sent names its folder relative to the sandbox.
            Assert.Equal(Path.Combine("share", "src"), patterns.Single().Location);
            string text = System.IO.File.ReadAllText(Path.Combine(src, ".jazzignore"));
            string local = text.Substring(text.IndexOf("core.ignore="));
            Assert.Contains("{*.class}", local);
            // The rule must come after the core.ignore= key and must not appear in the text before
            // it.
            Assert.DoesNotContain("{*.class}", text.Substring(0, text.IndexOf("core.ignore=")));
        }

        [Fact]
        public void UnignoreFindsTheRuleThatIgnoresTheFile()
        {
            string file = File("a.class");
            Ignore(file, true, false);

            // RulesIgnoring looks through the ignore files under share and returns the rules that
            // match the given files.
            JazzIgnoreRuleDTO rule = IgnoreUnignoreUtility.RulesIgnoring(sandbox, share, new[] { file }).Single();

            Assert.Equal("*.class", rule.Pattern);
            Assert.Equal(IgnoreUnignoreUtility.SCOPE_LOCAL, rule.Scope);
            // The rule's path maps back to the same share/src location the rule was written for.
            Assert.Equal(Path.Combine("share", "src"), PathUtil.GetResourcePath(rule.Path));
        }

        [Fact]
        public void AFoldersLocalRuleDoesNotIgnoreFilesBelowItButARecursiveOneDoes()
        {
            string below = File("sub", "b.class");
            Ignore(File("a.class"), true, false);
            // A local rule in src does not reach the file in src/sub.
            Assert.Empty(IgnoreUnignoreUtility.RulesIgnoring(sandbox, share, new[] { below }));

            // The same file is ignored again, this time recursively.
            Ignore(File("a.class"), true, true);
            // Only the recursive rule reaches the file below, so exactly one rule comes back.
            Assert.Equal(IgnoreUnignoreUtility.SCOPE_RECURSIVE, IgnoreUnignoreUtility.RulesIgnoring(sandbox, share, new[] { below }).Single().Scope);
        }

        [Fact]
        public void WritingTheRulesDeletesTheJazzignoreOfAFolderLeftWithoutRules()
        {
            string stale = Path.Combine(src, "sub", ".jazzignore");
            // A leftover ignore file in sub that the rules being written do not mention.
            System.IO.File.WriteAllText(stale, "core.ignore= {old}");

            // byExtension is false here, so the rule names the file itself.
            Ignore(File("a.class"), false, false);

            // sub has no rules after the write, so its old file is deleted rather than kept.
            Assert.False(System.IO.File.Exists(stale));
            Assert.Contains("{a.class}", System.IO.File.ReadAllText(Path.Combine(src, ".jazzignore")));
        }
    }

    /// <summary>
    /// Creating a repository workspace and a stream (the new workspace and new stream wizards'
    /// jobs), against the repository-server stand-in.
    /// </summary>
    [Collection("repository")]
    public class WorkspaceTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService scm;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;
        private readonly string dana;

        public WorkspaceTests()
        {
            server.AddUser("dana", "pw", "Dana");
            // The contributor's item id, used as the owner of the workspace in the stream test.
            dana = (string)server.Contributor("dana")["itemId"];
            scm = new ScmService(server);
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = server.Url;
            info.UserName = "dana";
            info.Password = "pw";
            repository = client.CreateNewRepositoryConnection(info);
            repository.Login(null);
        }

        private ProjectAreaWorkingCopy ProjectArea()
        {
            // The project area is built locally from a DTO with the item id "pa"; it is never
            // created on the server.
            return new ProjectAreaWorkingCopy(repository, new ProjectAreaDTO { ItemId = "pa", Name = "Project" }, ProjectAreaState.LIVE);
        }

        public void Dispose()
        {
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        [Fact]
        public void ANewWorkspaceFromAStreamStartsWithItsComponentsAndFlowsToIt()
        {
            string stream = scm.AddWorkspace("Main", true);
            string core = scm.AddComponent(stream, "Core");
            string docs = scm.AddComponent(stream, "Docs");
            StreamWorkingCopy seed = new StreamWorkingCopy(ProjectArea(), new com.ibm.team.scm.Workspace { ItemId = stream, Name = "Main", Stream = true });
            NewWorkspaceWizardData data = new NewWorkspaceWizardData { MyRepository = repository, TargetRepository = repository, SeedStream = seed, WorkspaceName = "Main Workspace" };

            // Creating the workspace sends a saveWorkspace request, which the lines below read
            // back.
            WorkspaceWorkingCopy created = data.CreateWorkspace(new NullProgressMonitor());

            JObject sent = server.Requests.Last(r => r.Path.EndsWith("saveWorkspace")).Json;
            // A new workspace is saved with no item id: the property is either absent or JSON
            // null.
            Assert.True(sent["workspaceItemId"] == null || sent["workspaceItemId"].Type == JTokenType.Null);
            Assert.Equal("Main Workspace", (string)sent["name"]);
            // Core is sorted first, so the check does not depend on the order in which the request
            // lists the components.
            Assert.Equal(new[] { core, docs }, sent["componentsToAdd"].Select(s => (string)s["componentItemId"]).OrderBy(id => id == core ? 0 : 1).ToArray());
            // Each component is added from the seed stream, referenced as an item of type
            // "workspace".
            Assert.All(sent["componentsToAdd"], s => { Assert.Equal(stream, (string)s["itemId"]); Assert.Equal("workspace", (string)s["itemTypeId"]); });
            JToken flow = sent["flowTargets"].Single();
            Assert.Equal(stream, (string)flow["workspaceItemId"]);
            // The seed stream becomes the only flow target, both default and current.
            Assert.True((bool)flow["defaultFlow"] && (bool)flow["currentFlow"]);
            Assert.Equal("Main Workspace", created.DTO.Name);
            // The registry reports the seed's components for the new workspace.
            Assert.Equal(new[] { "Core", "Docs" }, WorkspaceRegistry.DefaultInstance.GetComponentsForWorkspace(created, new NullProgressMonitor()).Select(c => c.Name).OrderBy(n => n).ToArray());
        }

        [Fact]
        public void ANewStreamOfATeamAreaHoldsTheComponentsOfItsSeedWorkspace()
        {
            string workspace = scm.AddWorkspace("Mine", false, dana);
            string core = scm.AddComponent(workspace, "Core");
            ProjectAreaWorkingCopy projectArea = ProjectArea();
            TeamAreaWorkingCopy team = new TeamAreaWorkingCopy(projectArea, "team", "Team");

            // CreateStream is given the project area and the team area that is to own the stream.
            StreamWorkingCopy stream = new NewStreamWizardController(null, new com.ibm.team.scm.Workspace { ItemId = workspace, Name = "Mine" }, false)
                .CreateStream(projectArea, team, "Team Stream", new NullProgressMonitor());

            JObject sent = server.Requests.Last(r => r.Path.EndsWith("createStream")).Json;
            Assert.Equal("team", (string)sent["ownerItemId"]);
            // The owner sent is the team area, not the project area.
            Assert.Equal(com.ibm.team.scm.client.ScmClient.TEAM_AREA, (string)sent["ownerType"]);
            Assert.Equal("Team Stream", (string)sent["name"]);
            // The stream takes exactly the components of its seed workspace.
            Assert.Equal(new[] { core }, sent["componentItemIds"].Select(c => (string)c).ToArray());
            Assert.Equal(workspace, (string)sent["seedWorkspaceItemId"]);
            // The returned working copy keeps the very team area object that was passed in.
            Assert.Same(team, stream.ParentTeamArea);
            Assert.True(stream.DTO.Stream);
        }

        [Fact]
        public void ANewWorkspaceFromAStreamTheRepositoryDoesNotKnowFails()
        {
            // "gone" is a stream id the server does not know.
            StreamWorkingCopy seed = new StreamWorkingCopy(ProjectArea(), new com.ibm.team.scm.Workspace { ItemId = "gone", Name = "Gone", Stream = true });
            NewWorkspaceWizardData data = new NewWorkspaceWizardData { MyRepository = repository, TargetRepository = repository, SeedStream = seed, WorkspaceName = "W" };

            Assert.ThrowsAny<TeamRepositoryException>(() => data.CreateWorkspace(new NullProgressMonitor()));
            // The failure comes before saving: no saveWorkspace request is ever sent.
            Assert.DoesNotContain(server.Requests, r => r.Path.EndsWith("saveWorkspace"));
        }

        /// <summary>Lock and unlock take resources of one workspace only, and its repository's URL.</summary>
        [Fact]
        public void LockingAsksThatTheResourcesAreSharedFromOneWorkspace()
        {
            // A resource counts as shared only when it has an item id; its share names the
            // workspace and this repository's id.
            Func<string, string, ResourcePropertiesDTO> resource = (item, workspace) => new ResourcePropertiesDTO
            {
                Shared = item != null, ItemId = item,
                Share = new com.ibm.team.filesystem.rest.client.core.ShareDTO { ContextItemId = workspace, RepositoryId = repository.RepositoryId }
            };
            string url, workspaceId;

            // Two resources of one workspace pass, and the out parameters return the server's URL
            // and the workspace id.
            Assert.True(FilesystemUtil.AreResourcesFromSameWorkspace(new[] { resource("a", "w1"), resource("b", "w1") }, out url, out workspaceId));
            Assert.Equal(server.Url, url);
            Assert.Equal("w1", workspaceId);
            // Resources from two different workspaces are refused.
            Assert.False(FilesystemUtil.AreResourcesFromSameWorkspace(new[] { resource("a", "w1"), resource("b", "w2") }, out url, out workspaceId));
            // One unshared resource is enough to refuse the whole set.
            Assert.False(FilesystemUtil.AreResourcesFromSameWorkspace(new[] { resource("a", "w1"), resource(null, "w1") }, out url, out workspaceId));
        }
    }

    /// <summary>
    /// The copy file area that operations without a sandbox of their own borrow.
    /// </summary>
    [Collection("repository")]
    public class CopyFileAreaTests
    {
        [Fact]
        public void WithoutASandboxOneTemporaryAreaIsSharedAndDeletedWhenTheLastUserReleasesIt()
        {
            // With no current sandbox, acquiring has to fall back to a temporary area.
            FilesystemClient.DefaultInstance.CurrentSandbox = null;
            string first = CopyFileAreaUtils.DefaultInstance.AcquireACopyFileArea(new NullProgressMonitor());
            string second = CopyFileAreaUtils.DefaultInstance.AcquireACopyFileArea(new NullProgressMonitor());
            // Both calls get the same directory: one temporary area is shared.
            Assert.Equal(first, second);

            // Each release counts one holder down; the first release leaves the area for the
            // second holder.
            CopyFileAreaUtils.DefaultInstance.ReleaseCopyFileAreaIfTemporary(new NullProgressMonitor());
            Assert.True(Directory.Exists(first));
            // The last holder's release deletes the temporary area.
            CopyFileAreaUtils.DefaultInstance.ReleaseCopyFileAreaIfTemporary(new NullProgressMonitor());
            Assert.False(Directory.Exists(first));
        }

        [Fact]
        public void TheCurrentSandboxIsLentAndNeverDeleted()
        {
            string sandbox = PathUtil.GetTemporaryDirectory();
            // A current sandbox is set, so acquiring should lend it out.
            FilesystemClient.DefaultInstance.CurrentSandbox = sandbox;
            try
            {
                Assert.Equal(sandbox, CopyFileAreaUtils.DefaultInstance.AcquireACopyFileArea(new NullProgressMonitor()));
                CopyFileAreaUtils.DefaultInstance.ReleaseCopyFileAreaIfTemporary(new NullProgressMonitor());
                // Releasing a lent sandbox never deletes it.
                Assert.True(Directory.Exists(sandbox));
            }
            finally
            {
                // Cleared first, so later tests in the collection start without a current sandbox.
                FilesystemClient.DefaultInstance.CurrentSandbox = null;
                Directory.Delete(sandbox);
            }
        }
    }
}

namespace Tests.scm.ScmUILibrary
{
    /// <summary>
    /// FilesystemUtil's one-click SCM calls on a sandbox whose daemon is the stand-in
    /// (stubs/RepositoryServer/SandboxDaemon.cs).
    /// </summary>
    [Collection("repository")]
    public class FilesystemUtilTests : IDisposable
    {
        private const string REPOSITORY = "https://repository.example/jazz/";
        private readonly ScmSandbox tool = new ScmSandbox();
        private readonly string sandbox;
        private readonly SandboxDaemon daemon;

        public FilesystemUtilTests()
        {
            sandbox = tool.Sandbox;
            // The daemon serves the sandbox that the ScmSandbox created.
            daemon = new SandboxDaemon(sandbox);
            daemon.AddWorkspace(REPOSITORY, "_ws", "Dana's workspace", "_stream");
            daemon.AddComponent("_ws", "_core", "Core");
            // Two local changes in Core; the tests check in only the first of them.
            daemon.AddLocalChange("_ws", "_core", "_a", "/Core/a.cs");
            daemon.AddLocalChange("_ws", "_core", "_b", "/Core/b.cs");
        }

        public void Dispose()
        {
            daemon.Dispose();
            tool.Dispose();
        }

        [Fact]
        public void CheckingInToANewChangeSetTakesOnlyTheChosenFiles()
        {
            // Only "_a" is checked in to a new change set.
            var result = FilesystemUtil.CheckinVersionableIdsToNewChangeset(sandbox, REPOSITORY, new[] { "_a" }, "_ws", "_core", new NullProgressMonitor());

            // Exactly one checkInChanges request, holding exactly one entry.
            JToken checkIn = daemon.Requests.Single(r => r.Path.EndsWith("checkInChanges")).Json["requests"].Single();
            // The change set reported as committed is the one the check-in was sent for.
            Assert.Equal(result.ChangeSetsCommitted.Single(), (string)checkIn["changeSetItemId"]);
            Assert.Equal(new[] { "_a" }, checkIn["versionableItemIds"].Select(t => (string)t).ToArray());
            // Only a.cs becomes outgoing; b.cs stays a local change.
            Assert.Equal(new[] { ":/Core/a.cs" }, daemon.Outgoing("_ws", "_core"));
        }

        /// <summary>
        /// Local changes are unresolved changes of their component, not conflicts (the new baseline
        /// command refuses a component with conflicts).
        /// </summary>
        [Fact]
        public void LocalChangesAreUnresolvedButNotConflicting()
        {
            // Points the sync cache at the sandbox, so the utility reads the daemon's local
            // changes.
            SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());
            ComponentWorkingCopy core = new ComponentWorkingCopy("_core", "Core", new com.ibm.team.scm.Workspace { ItemId = "_ws" }, null, null, -1, null, new SourceArtifactVisibility(null, null));

            // The component has local changes, so it reports unresolved changes but no conflicts.
            Assert.True(CheckLoadedComponentChangesUtility.HasUnresolvedChanges(core));
            Assert.False(CheckLoadedComponentChangesUtility.HasConflictingChanges(core));
        }

        [Fact]
        public void CheckingInNoFilesMakesNoChangeSet()
        {
            // An empty id list returns null without asking the daemon for anything.
            Assert.Null(FilesystemUtil.CheckinVersionableIdsToNewChangeset(sandbox, REPOSITORY, new string[0], "_ws", "_core", new NullProgressMonitor()));
            Assert.Empty(daemon.Requests);
            // With nothing checked in, nothing becomes outgoing.
            Assert.Empty(daemon.Outgoing("_ws", "_core"));
        }
    }
}
