using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rich.rest.dto;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.rich.rest.dto;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.scm.historyview
{
    /// <summary>
    /// What the history view reads, through the SCM clients as its inputs call them, from the
    /// repository stand-in. (The inputs themselves implement an interface with WPF types in its
    /// signatures, which Mono cannot load.)
    /// </summary>
    [Collection("repository")]
    public class HistoryViewTests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ScmService history;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;
        private readonly string dana, lee, workspace, core;

        public HistoryViewTests()
        {
            server.AddUser("dana", "pw", "Dana");
            server.AddUser("lee", "pw", "Lee");
            history = new ScmService(server);
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = server.Url;
            info.UserName = "dana";
            info.Password = "pw";
            repository = client.CreateNewRepositoryConnection(info);
            repository.Login(null);
            dana = (string)server.Contributor("dana")["itemId"];
            lee = (string)server.Contributor("lee")["itemId"];
            workspace = history.AddWorkspace("Dana's Work", false);
            core = history.AddComponent(workspace, "Core");
        }

        public void Dispose()
        {
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        /// <summary>
        /// The calls of ChangeSetsFromFile: the file's history in the workspace, its change sets,
        /// their authors and the workspace of the history.
        /// </summary>
        [Fact]
        public void FileHistoryReadsTheChangeSetsNewestFirstWithTheirAuthorsAndWorkItems()
        {
            string import = history.AddChangeSet(dana, "Initial import", new DateTime(2020, 1, 6, 9, 0, 0));
            string fix = history.AddChangeSet(lee, "guard against null", new DateTime(2020, 2, 3, 9, 0, 0), new[] { "42: Crash on save", "resource/itemName/WorkItem/42" });
            history.AddState(workspace, core, "file", import);
            history.AddState(workspace, core, "file", fix);
            ScmClient scm = ScmClient.DefaultInstance;

            ScmItemHistory itemHistory = scm.GetItemHistory(repository, workspace, core, "file", null);
            ScmChangeSetList changeSets = scm.GetChangeSets(repository, itemHistory.HistoryEntries.Select(e => e.ChangeSetItemId).ToArray(), null);
            ScmContributorList authors = scm.GetUserDetails(repository, changeSets.ChangeSets.Select(c => c.AuthorId).Distinct().ToList(), null);

            Assert.Equal(new[] { fix, import }, changeSets.ChangeSets.Select(c => c.ItemId));
            Assert.Equal(new[] { "guard against null", "Initial import" }, changeSets.ChangeSets.Select(c => c.Comment));
            Assert.Equal(new DateTime(2020, 2, 3, 9, 0, 0), changeSets.ChangeSets[0].DateModified);
            Assert.Equal("42: Crash on save", changeSets.ChangeSets[0].Reasons.Single().Label);
            Assert.Empty(changeSets.ChangeSets[1].Reasons);
            Assert.Equal(new[] { "Lee", "Dana" }, authors.Contributors.Select(c => c.Name));
            Assert.Equal("Dana's Work", scm.GetWorkspace(repository, itemHistory.Context.ItemId, null).Workspace.Name);
        }

        /// <summary>
        /// The calls of the change set history pane: the states of the file inside one change set,
        /// and which of them still have their content.
        /// </summary>
        [Fact]
        public void ChangeSetHistoryReadsTheStatesOfTheFileInTheChangeSetAndWhichContentIsDeleted()
        {
            string merge = history.AddChangeSet(dana, "merge", new DateTime(2020, 3, 2, 9, 0, 0));
            string other = history.AddChangeSet(dana, "other", new DateTime(2020, 3, 3, 9, 0, 0));
            string modified = history.AddState(workspace, core, "file", merge, 1);
            string merged = history.AddState(workspace, core, "file", merge, 2);
            history.AddState(workspace, core, "file", other, 1);
            history.DeleteContent("file", modified, "Lee", 86400000);

            ScmIntermediateHistory states = ScmClient.DefaultInstance.GetIntermediateHistory(repository, "file", merge, null);
            ContentStatusDTO[] contents = FilesystemClient.DefaultInstance.GetContentStatus(repository,
                states.Nodes.Select(n => "file").ToArray(), states.Nodes.Select(n => n.StateId).ToArray(), null);

            Assert.Equal(new[] { modified, merged }, states.Nodes.Select(n => n.StateId));
            Assert.Equal(new[] { 1, 2 }, states.Nodes.Select(n => n.Type));
            Assert.Equal(new[] { true, false }, contents.Select(c => c.Deleted));
            Assert.Equal("Lee", contents[0].DeletedByContributorName);
            Assert.Equal(86400000, contents[0].DeletedOn);
        }

        /// <summary>
        /// The calls of ChangeSetsFromComponent and its change set rows: the change sets of every
        /// item of the component, newest first, then their details.
        /// </summary>
        [Fact]
        public void ComponentHistoryReadsTheChangeSetsOfAllItemsOfTheComponentNewestFirst()
        {
            string first = history.AddChangeSet(dana, "add files", new DateTime(2020, 1, 6, 9, 0, 0));
            string second = history.AddChangeSet(lee, "edit docs", new DateTime(2020, 1, 7, 9, 0, 0), new[] { "7: Document it", "resource/itemName/WorkItem/7" });
            history.AddState(workspace, core, "a", first);
            history.AddState(workspace, core, "b", first);
            history.AddState(workspace, core, "b", second);
            history.AddState(workspace, history.AddComponent(workspace, "Other"), "c", history.AddChangeSet(dana, "elsewhere", new DateTime(2020, 1, 8, 9, 0, 0)));

            com.ibm.team.scm.rest.dto.HistoryDTO dto = ScmClient.DefaultInstance.GetComponentHistory(repository, workspace, core, null);
            ScmChangeSetList details = ScmClient.DefaultInstance.GetChangeSets(repository, dto.ChangeSets.Select(c => c.ItemId).ToArray(), null);

            Assert.Equal("Core", dto.Component.Name);
            Assert.Equal("Dana's Work", dto.Workspace.Name);
            Assert.Equal(new[] { second, first }, dto.ChangeSets.Select(c => c.ItemId));
            Assert.Equal("Lee", dto.ChangeSets[0].Author.Name);
            Assert.Equal(new DateTime(2020, 1, 7, 9, 0, 0), dto.ChangeSets[0].DateModified);
            Assert.Equal(new[] { lee, dana }, details.ChangeSets.Select(c => c.AuthorId));
        }
    }
}
