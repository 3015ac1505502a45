/*
 * Dispatches link clicks from a WebBrowser to registered handlers, each paired with a key matcher
 * that decides whether the handler applies to a given repository URL and href. A lazily created
 * shared instance holds the event and a map from each handler delegate to its matcher.
 * AddClickListener and RemoveClickListener keep the event and the map in step. RaiseClickedEvent
 * walks the event's invocation list, invokes only the handlers whose matcher accepts the click,
 * and reports whether any did.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using com.ibm.team.process.ui.events;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.process.ui.events
{
    /// <summary>
    /// Carries the repository URL and href of a clicked link to each matching handler.
    /// </summary>
    public class WebBrowserEventArgument : EventArgs
    {
        public String RepositoryURL { get; private set; }
        public String Href { get; private set; }

        public WebBrowserEventArgument(String repositoryURL, String href)
        {
            RepositoryURL = repositoryURL;
            Href = href;
        }

    }

    /// <summary>
    /// Register delegates to handle clicks on a .net WebBrowser. 
    /// </summary>
    public partial class WebBrowserEventMediator
    {
        /// <summary>
        /// lock object for the singleton instance.
        /// </summary>
        private static readonly Object lockInstance = new Object();

        /// <summary>
        /// Created on the first read of DefaultInstance, under lockInstance.
        /// </summary>
        private static WebBrowserEventMediator instance;

        private readonly List<WebBrowserClickEventKeyMatcher> keys;

        internal event EventHandler<WebBrowserEventArgument> WebBrowserLinkClicked;
        /// <summary>
        /// Keyed by handler delegate and compared by delegate equality, so the same method on the
        /// same target maps to a single entry.
        /// </summary>
        private readonly IDictionary<Delegate, WebBrowserClickEventKeyMatcher> delegateMap;

        private WebBrowserEventMediator()
        {
            delegateMap = new Dictionary<Delegate, WebBrowserClickEventKeyMatcher>(1);
        }

        public static WebBrowserEventMediator DefaultInstance
        {
            get
            {
                // The null check and the creation share the lock, so concurrent first reads create
                // just one instance.
                lock (lockInstance)
                {
                    if (instance == null)
                    {
                        instance = new WebBrowserEventMediator();
                    }
                }
                return instance;
            }
        }

        public bool AddClickListener(EventHandler<WebBrowserEventArgument> handler, WebBrowserClickEventKeyMatcher keyMatcher)
        {
            bool hasAdded = false;
            // A handler already in the map is not subscribed again and the call returns false; the
            // matcher passed in is then ignored.
            if (!delegateMap.ContainsKey(handler))
            {
                WebBrowserLinkClicked += handler;
                delegateMap.Add(handler, keyMatcher);
                hasAdded = true;
            }
            return hasAdded;
        }

        public void RemoveClickListener(EventHandler<WebBrowserEventArgument> handler)
        {
            // Unknown handlers are ignored, so the event and the map never disagree.
            if (delegateMap.ContainsKey(handler))
            {
                WebBrowserLinkClicked -= handler;
                delegateMap.Remove(handler);
            }
        }

        /// <summary>
        /// Invokes all the listeners and returns true if at least one matches.
        /// </summary>
        /// <returns>boolean true if one of the invoked listeners returns true</returns>
        public bool RaiseClickedEvent(object sender, String repositoryURL, String href)
        {
            bool hasHandled = false;
            if (WebBrowserLinkClicked != null)
            {
                // Each delegate is looked up in delegateMap and invoked on its own; the event is
                // never raised as a whole, so handlers whose matcher rejects the click are
                // skipped.
                Delegate[] invocationList = WebBrowserLinkClicked.GetInvocationList();
                try
                {
                    WebBrowserClickEventKeyMatcher keyMatcher;
                    foreach (Delegate d in invocationList)
                    {
                        // Example: with two handlers where only the second matcher accepts
                        // (repositoryURL, href), only the second runs and the method returns true.
                        // A null matcher never matches.
                        if (delegateMap.TryGetValue(d, out keyMatcher)
                            && keyMatcher != null
                            && keyMatcher.Matches(repositoryURL, href))
                        {
                            // hasHandled is set before the invoke, so a handler that throws still
                            // counts as handled. The exception ends the loop, leaves later
                            // handlers uninvoked, and is traced as a warning.
                            hasHandled = true;
                            d.DynamicInvoke(new object[] { sender, new WebBrowserEventArgument(repositoryURL, href) });
                        }
                    }
                }
                catch (Exception ex)
                {
                    RTCTrace.Msg(TraceLevel.Warning, "Error responding to WebBrowserClick : " + ex.Message);
                }
            }
            return hasHandled;
        }
    }
}
