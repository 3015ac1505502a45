/*
 * Checks that the default web browser mediator passes a clicked link only to listeners whose
 * matcher accepts its URI, and that it reports whether any listener did.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.process.ui.events;
using Xunit;

namespace Tests.process
{
    public class WebBrowserClickTests
    {
        private class PrefixMatcher : WebBrowserClickEventKeyMatcher
        {
            private readonly string prefix;
            public PrefixMatcher(string prefix) { this.prefix = prefix; }
            /// <summary>
            /// Accepts any URI that starts with the prefix and ignores the repository URL.
            /// </summary>
            public bool Matches(string repositoryURL, string uri) { return uri.StartsWith(prefix); }
        }

        [Fact]
        public void AClickedLinkGoesOnlyToTheListenersWhoseMatcherTakesIt()
        {
            List<string> seen = new List<string>();
            EventHandler<WebBrowserEventArgument> workItems = (s, e) => seen.Add("wi " + e.Href + " " + e.RepositoryURL);
            EventHandler<WebBrowserEventArgument> builds = (s, e) => seen.Add("build " + e.Href);
            WebBrowserEventMediator mediator = WebBrowserEventMediator.DefaultInstance;
            Assert.True(mediator.AddClickListener(workItems, new PrefixMatcher("https://h/ccm/resource/itemName/")));
            // A handler that is already registered is not added again with another matcher.
            Assert.False(mediator.AddClickListener(workItems, new PrefixMatcher("x")));
            mediator.AddClickListener(builds, new PrefixMatcher("https://h/ccm/build/"));
            try
            {
                Assert.True(mediator.RaiseClickedEvent(this, "https://h/ccm/", "https://h/ccm/resource/itemName/wi/1"));
                // A link that no matcher accepts makes the call return false.
                Assert.False(mediator.RaiseClickedEvent(this, null, "https://elsewhere/page"));
                mediator.RemoveClickListener(workItems);
                // Once workItems is removed, only the build matcher is left, and it rejects the
                // item link.
                Assert.False(mediator.RaiseClickedEvent(this, "https://h/ccm/", "https://h/ccm/resource/itemName/wi/2"));
                Assert.Equal(new[] { "wi https://h/ccm/resource/itemName/wi/1 https://h/ccm/" }, seen);
            }
            finally
            {
                // The mediator is a shared default instance, so both listeners are removed even if
                // an assertion fails.
                mediator.RemoveClickListener(workItems);
                mediator.RemoveClickListener(builds);
            }
        }
    }
}
