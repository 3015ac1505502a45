/*
 * Tests the explorer's data provider in two ways. The first loads change sets by id through the
 * file system client from a sandbox's daemon, which records each request so the query sent can be
 * checked, and creates and disposes its own sandbox and daemon. The second builds a provider
 * directly from change set records and checks how it groups their changes by component and then by
 * folder for the structural page, without any load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.operationrunner;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.changeset
{
    /// <summary>
    /// The change set explorer's data provider (028): loading change sets by id from the file
    /// system client (against the stand-in daemon of a sandbox), and how it lays them out for the
    /// structural page. (ChangeSetDisplay and the views implement WPF interfaces that Mono cannot
    /// load.)
    /// </summary>
    [Collection("repository")]
    public class ChangeSetExplorerTests
    {
        [Fact]
        public void LoadsTheChangeSetsWithTheirChangesInTheWorkspace()
        {
            ScmSandbox tool = new ScmSandbox();
            string sandbox = tool.Sandbox;
            // The daemon is built directly for the sandbox here, not started through a service.
            SandboxDaemon daemon = new SandboxDaemon(sandbox);
            try
            {
                // The repository URL here must match the one in the input below.
                daemon.AddWorkspace("https://repository.example/jazz/", "_ws", "Dana's workspace", null);
                daemon.AddComponent("_ws", "_core", "Core");
                daemon.AddLocalChange("_ws", "_core", "_a", "/Core/src/a.cs");
                // Two check-ins give two change set ids, whose comments the provider later reports
                // in this order.
                string first = daemon.CheckInToNewChangeSet("_ws", "_core", "parser");
                daemon.AddLocalChange("_ws", "_core", "_b", "/Core/doc/b.txt");
                daemon.AddLocalChange("_ws", "_core", "_c", "/Core/src/c.cs");
                string second = daemon.CheckInToNewChangeSet("_ws", "_core", "docs");
                // Made current before Load, because the load goes through the current sandbox's
                // daemon, whose requests are checked below.
                SyncCache.Instance.SetCurrentCopyFileArea(sandbox, new NullProgressMonitor());

                ChangeSetConfigInput input = new ChangeSetConfigInput
                {
                    RepositoryURL = "https://repository.example/jazz/", ContextID = "_ws", ContextIDType = "workspace", ChangeSetIDs = new[] { first, second }
                };
                RawChangeSetDataProvider provider = RawChangeSetDataProvider.Load(input, null);

                // Single: the load sends exactly one changeSets request, and it carries both ids
                // in the order given.
                StandInRequest request = daemon.Requests.Single(r => r.Path.EndsWith("/changeSets"));
                Assert.Equal(new[] { first, second }, request.Query.GetValues("changeSetItemIds"));
                Assert.Equal(new[] { "parser", "docs" }, provider.ChangeSets.Select(cs => cs.ChangeSetComment));
                // The owning workspace is the input's context workspace, and the only component
                // found is _core.
                Assert.Equal("_ws", provider.OwningWorkspaceID);
                Assert.Equal(new[] { "_core" }, provider.GetComponents().Select(c => c.Key));

                // An input limited to a component keeps only that component's change sets.
                input.ComponentID = "_docs";
                // _docs holds none of the change sets, so the filtered load is empty.
                Assert.Empty(RawChangeSetDataProvider.Load(input, null).ChangeSets);
            }
            finally
            {
                // The daemon is disposed before the sandbox whose folder it uses.
                daemon.Dispose();
                tool.Dispose();
            }
        }

        /// <summary>
        /// Builds a change set record with its changes grouped by parent folder, so "/src/a.cs"
        /// goes under "/src" with the name "a.cs", and the component name is the id upper-cased; a
        /// path with no '/' gives LastIndexOf -1 and Substring throws.
        /// </summary>
        private static ChangeSetSyncDTO ChangeSet(string id, string componentId, params string[] paths)
        {
            return new ChangeSetSyncDTO
            {
                ChangeSetItemId = id,
                ComponentItemId = componentId,
                ComponentName = componentId.ToUpper(),
                Changes = paths.GroupBy(path => path.Substring(0, path.LastIndexOf('/'))).Select(folder => new ChangeFolderSyncDTO
                {
                    Path = folder.Key,
                    Changes = folder.Select(path => new ChangeSyncDTO { VersionableName = path.Substring(path.LastIndexOf('/') + 1), VersionableItemType = "file" }).ToArray()
                }).ToArray()
            };
        }

        [Fact]
        public void TheStructuralPageGathersTheChangesOfAllChangeSetsByFolder()
        {
            // A provider built from records with no load: two change sets in core, one in docs,
            // and a.cs changed in both _cs1 and _cs3.
            RawChangeSetDataProvider provider = new RawChangeSetDataProvider(new ChangeSetConfigInput { RepositoryURL = "https://repo/jazz/" }, new[]
            {
                ChangeSet("_cs1", "core", "/src/a.cs", "/src/b.cs"),
                ChangeSet("_cs2", "docs", "/guide/intro.txt"),
                ChangeSet("_cs3", "core", "/src/a.cs", "/test/t.cs")
            });

            // Components are keyed by component item id, each listed once.
            Assert.Equal(new[] { "core", "docs" }, provider.GetComponents().Select(c => c.Key));
            // Only core's folders, keyed and sorted by path.
            SortedDictionary<string, List<KeyValuePair<ChangeSetSyncDTO, ChangeSyncDTO>>> core = provider.GetStructuralChanges("core");
            Assert.Equal(new[] { "/src", "/test" }, core.Keys);
            // The /src list holds every change in that folder across change sets, so a.cs appears
            // once for each change set that touched it.
            Assert.Equal(new[] { "_cs1 a.cs", "_cs1 b.cs", "_cs3 a.cs" },
                core["/src"].Select(change => change.Key.ChangeSetItemId + " " + change.Value.VersionableName));
        }
    }
}
