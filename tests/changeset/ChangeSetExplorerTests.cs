using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.filesystem.rest.client.sync;
using Xunit;

namespace Tests.changeset
{
    /// <summary>
    /// The change set explorer's data provider (028): how it lays out change sets for the
    /// structural page. (ChangeSetDisplay and the views implement WPF interfaces that Mono cannot
    /// load.)
    /// </summary>
    public class ChangeSetExplorerTests
    {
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
            RawChangeSetDataProvider provider = new RawChangeSetDataProvider(new ChangeSetConfigInput { RepositoryURL = "https://repo/jazz/" }, new[]
            {
                ChangeSet("_cs1", "core", "/src/a.cs", "/src/b.cs"),
                ChangeSet("_cs2", "docs", "/guide/intro.txt"),
                ChangeSet("_cs3", "core", "/src/a.cs", "/test/t.cs")
            });

            Assert.Equal(new[] { "core", "docs" }, provider.GetComponents().Select(c => c.Key));
            SortedDictionary<string, List<KeyValuePair<ChangeSetSyncDTO, ChangeSyncDTO>>> core = provider.GetStructuralChanges("core");
            Assert.Equal(new[] { "/src", "/test" }, core.Keys);
            Assert.Equal(new[] { "_cs1 a.cs", "_cs1 b.cs", "_cs3 a.cs" },
                core["/src"].Select(change => change.Key.ChangeSetItemId + " " + change.Value.VersionableName));
        }
    }
}
