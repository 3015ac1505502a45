/*
 * Exercises SCM helpers that need no window. AnnotationUtils turns blame data into lines, and
 * FileAnnotator's helper turns those lines into one marker per line. The same class fetches a
 * remote file's text through its state id. ScmUrlOpenHandler decides which links it can open. Each
 * test has its own RepositoryServer with an annotation service and SCM store, plus a logged-in
 * connection that Dispose removes before the server is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rich.rest.dto;
using com.ibm.team.foundation.ui.annotation.handler;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.util;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.scmui
{
    /// <summary>
    /// Runs alone: the annotator's colours go to one shared cache that the annotation tests read.
    /// </summary>
    [CollectionDefinition("annotation markers", DisableParallelization = true)]
    public class AnnotationMarkersCollection
    {
    }

    /// <summary>
    /// The non-UI classes of the source-control package: the annotation's lines as the annotator
    /// marks them, and SCM links.
    /// </summary>
    [Collection("annotation markers")]
    public class ScmUITests : IDisposable
    {
        private readonly RepositoryServer server = new RepositoryServer();
        /// <summary>
        /// Holds the blame lines that GetBlame returns, keyed by the file and state ids passed to
        /// AddLine.
        /// </summary>
        private readonly AnnotateService annotate;
        private readonly ScmService scm;
        private readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        private readonly ITeamRepository repository;

        public ScmUITests()
        {
            server.AddUser("dana", "pw", "Dana");
            annotate = new AnnotateService(server);
            scm = new ScmService(server);
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = server.Url;
            info.UserName = "dana";
            info.Password = "pw";
            repository = client.CreateNewRepositoryConnection(info);
            repository.Login(null);
        }

        public void Dispose()
        {
            client.RemoveTeamRepository(repository);
            server.Dispose();
        }

        [Fact]
        public void AnnotationLinesGiveTheAnnotatorOneMarkPerChangeSet()
        {
            // Milliseconds since the Unix epoch, the form AddLine takes for the modification time.
            long date = (long)(new DateTime(2026, 3, 2, 10, 0, 0, DateTimeKind.Utc) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            annotate.AddLine("file1", "state2", "cs1", "Dana", date, "first", "12: a task");
            // A middle line with no change set, author, date, comment or reason.
            annotate.AddLine("file1", "state2", null, null, 0, null, null);
            // Same change set and details as the first line, so it should share its marker.
            annotate.AddLine("file1", "state2", "cs1", "Dana", date, "first", "12: a task");
            // Only "file1" and "state2" match what AddLine recorded; "ws" and "comp" are never
            // given to the annotation service.
            IList<string> lines = AnnotationUtils.ToAnnotationLines(FilesystemClient.DefaultInstance.GetBlame(repository, "ws", "comp", "file1", "state2", null));
            FileAnnotator.AnnotationHelper annotator = new FileAnnotator.AnnotationHelper(null, null, lines, null);

            // Fills markers with one entry per line, at the same indexes as lines.
            annotator.PrepareMarkers(lines, null);

            // A line that no change set is known for gets no mark.
            Assert.Equal(3, annotator.markers.Length);
            Assert.Same(annotator.markers[0], annotator.markers[2]);
            Assert.Null(annotator.markers[1]);
            string[] tip = new string[1];
            annotator.markers[0].GetTipText(null, tip);
            // The helper prints the time in local time with the short "g" pattern, so the expected
            // text converts the same instant the same way and passes in any time zone.
            Assert.Equal("Author: Dana\nLast Modified: " + new DateTime(2026, 3, 2, 10, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString("g") + "\nComment: first\nReason for change: 12: a task", tip[0]);
        }

        [Fact]
        public void AnnotationReadsARemoteFileFromTheContentOfItsState()
        {
            string workspace = scm.AddWorkspace("Mine", false);
            string component = scm.AddComponent(workspace, "Core");
            string file = scm.AddItem(workspace, component, "/src/a.cs", ScmService.FILE, "class A {}");
            // The state id comes from the versionable the client finds, so the wrapper points at
            // the content just added.
            string state = ScmClient.DefaultInstance.GetFileVersionableForId(repository, workspace, component, file, null).Versionable.StateId;
            FileItemWrapper wrapper = new FileItemWrapper(new ComponentWrapper(server.Url, component, "Core", null), file, "a.cs", state, null);

            // The result is a path on local disk; its file name and text are checked with
            // System.IO below.
            string remote = AnnotationUtils.GetFilePath(repository, wrapper, null, true);

            Assert.Equal("a.cs", Path.GetFileName(remote));
            Assert.Equal("class A {}", File.ReadAllText(remote));
        }

        [Fact]
        public void OnlyWorkspaceLinksOfAConnectedRepositoryOpenAsWorkspaces()
        {
            ScmUrlOpenHandler handler = new ScmUrlOpenHandler();
            // Trimmed, then given exactly one trailing slash, so the joined links match the
            // server's URL whether or not it ends in a slash.
            string root = server.Url.TrimEnd('/') + "/";

            Assert.True(handler.CanOpen(root + "resource/itemOid/com.ibm.team.scm.Workspace/_ws1"));
            // Same server, but a work item link rather than a workspace.
            Assert.False(handler.CanOpen(root + "resource/itemName/com.ibm.team.workitem.WorkItem/12"));
            // Right link shape, but a host other than the connected server.
            Assert.False(handler.CanOpen("https://elsewhere.example/jazz/resource/itemOid/com.ibm.team.scm.Workspace/_ws1"));
        }
    }
}
