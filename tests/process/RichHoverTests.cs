/*
 * Checks how RichHoverUtil builds hover data from a repository's compact rendering service, both
 * from JSON answers and from an RDF/XML answer. The constructor logs in to a fresh
 * RepositoryServer, and Dispose removes the connection and the server. The test registers one
 * handler that returns whatever the answer variable holds when a request arrives. Changing answer
 * between calls therefore changes the next response without registering the handler again.
 */
using System;
using com.ibm.team.process.ui.richhover;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using Newtonsoft.Json.Linq;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.process
{
    [Collection("repository")]
    public class RichHoverTests : IDisposable
    {
        /// <summary>
        /// Service path that RichHoverUtil posts to, and the path the handler below answers.
        /// </summary>
        private const string PATH = "service/com.ibm.team.repository.service.compacts.ICompactRenderingContentService/compactRender";
        private readonly RepositoryServer server = new RepositoryServer();
        private readonly ITeamRepository repository;

        public RichHoverTests()
        {
            server.AddUser("alice", "pw", "Alice");
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = server.Url;
            info.UserName = "alice";
            info.Password = "pw";
            repository = TeamPlatform.GetTeamRepositoryClient().CreateNewRepositoryConnection(info);
            repository.Login(null);
        }

        public void Dispose()
        {
            TeamPlatform.GetTeamRepositoryClient().RemoveTeamRepository(repository);
            server.Dispose();
        }

        [Fact]
        public void ThePreviewIsReadFromTheCompactRenderingOfTheResource()
        {
            string item = server.Url + "resource/itemName/com.ibm.team.workitem.WorkItem/1";
            object answer = null;
            // The lambda captures the variable, not its value, so it returns the answer assigned
            // on the following line and every later one.
            server.Handle("POST", PATH, r => answer);
            answer = new JObject { { item, new JObject { { "compactRendering", new JObject {
                { "title", "1 Fix &amp; test" }, { "icon", "http://icons/task.gif" }, { "smallPreview", item + "?small" },
                { "smallWidth", 250 }, { "smallHeight", "24" }, { "largePreview", item + "?large" } } } } } };

            RichHoverData data = RichHoverUtil.GetHoverData(repository, item, null, "label");
            // The escaped ampersand in the title is unescaped.
            Assert.Equal("1 Fix & test", data.Title);
            Assert.Equal("http://icons/task.gif", data.IconUrl);
            Assert.Equal(item + "?small", data.SmallPreview);
            // The width arrives as a number and the height as a string, and both are read into the
            // size.
            Assert.Equal(new System.Windows.Size(250, 24), data.SmallSize);
            // The answer gives no large width, yet the width comes back as 300.
            Assert.Equal(300, data.LargeSize.Width);
            Assert.False(data.RequiresAuthentication);
            // The item URI is sent as the request's uri field.
            Assert.Equal(item, (string)server.Requests.FindLast(q => q.Path.EndsWith("compactRender")).Json["uri"]);

            answer = new JObject { { item, new JObject { { "oauthRequired", true }, { "token", "t" } } } };
            data = RichHoverUtil.GetHoverData(repository, item, "http://icons/given.gif", "label");
            // With oauthRequired set no rendering is read, so the title and icon fall back to the
            // label and icon URL passed in.
            Assert.True(data.RequiresAuthentication);
            Assert.Equal("label", data.Title);
            Assert.Equal("http://icons/given.gif", data.IconUrl);
            answer = new JObject { { item, new JObject { { "oauthRequired", "true" }, { "token", "t" } } } };
            // The flag also counts when it is the string "true" rather than a boolean.
            Assert.True(RichHoverUtil.GetHoverData(repository, item, null, "label").RequiresAuthentication);

            answer = "<rdf:RDF xmlns:dc=\"http://purl.org/dc/terms/\" xmlns:jp=\"http://jazz.net/xmlns/prod/jazz/presentation/1.0/\" xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">"
                + "<jp:CompactRendering><dc:title>2 Story</dc:title><jp:smallPreview rdf:resource=\"" + item + "?x\" jp:preferred_width=\"2em\" jp:preferred_height=\"21px\"/></jp:CompactRendering></rdf:RDF>";
            data = RichHoverUtil.GetHoverData(repository, item, null, "label");
            Assert.Equal("2 Story", data.Title);
            // The em width is turned into pixels at 16 per em, 2 * 16 = 32, and "21px" gives 21.
            Assert.Equal(new System.Windows.Size(32, 21), data.SmallSize);
        }
    }
}
