using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.process.ui.events
{
    /// <summary>
    /// A web page asks for the context menu of links (for example work item links): the
    /// repository, the kind of link, the link URLs, and the element and dispatcher of the page.
    /// Listeners add their items to ContributedMenu (and the ones that cannot run now also to
    /// DisabledMenu) and set Handled.
    /// </summary>
    public class WebBrowserMenuRequestEventArgs : EventArgs
    {
        public WebBrowserMenuRequestEventArgs(string repoUrl, string linkType, string[] links, DependencyObject dependencyObject, Dispatcher dispatcher)
        {
            RepoUrl = repoUrl;
            LinkType = linkType;
            Links = links ?? new string[0];
            DependencyObject = dependencyObject;
            Dispatcher = dispatcher;
            ContributedMenu = new List<ContributedMenuItem>();
            DisabledMenu = new List<ContributedMenuItem>();
        }

        public string RepoUrl { get; private set; }

        /// <summary>The kind of the links, e.g. "com.ibm.team.workitem.WorkItem".</summary>
        public string LinkType { get; private set; }

        public string[] Links { get; private set; }

        public DependencyObject DependencyObject { get; private set; }

        /// <summary>The page's dispatcher (null: the listener's current one).</summary>
        public Dispatcher Dispatcher { get; private set; }

        public List<ContributedMenuItem> ContributedMenu { get; private set; }

        /// <summary>The contributed items that cannot run now (shown disabled).</summary>
        public List<ContributedMenuItem> DisabledMenu { get; private set; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// The user chose an item of a context menu that listeners contributed to a web page; the
    /// item carries its command, parameter and bindings.
    /// </summary>
    public class WebBrowserMenuCommandEventArgs : EventArgs
    {
        public WebBrowserMenuCommandEventArgs(ContributedMenuItem menuItem)
        {
            MenuItem = menuItem;
        }

        public ContributedMenuItem MenuItem { get; private set; }

        /// <summary>Set by the listener that ran the item's command.</summary>
        public bool Handled { get; set; }
    }

    /// <summary>
    /// A web page asks to add items (for example work items) to the user's favorites: the
    /// repository, the kind of link and the link URLs.
    /// </summary>
    public class WebBrowserFavoritesRequestEventArgs : EventArgs
    {
        public WebBrowserFavoritesRequestEventArgs(string repoUrl, string linkType, string[] links)
        {
            RepoUrl = repoUrl;
            LinkType = linkType;
            Links = links ?? new string[0];
        }

        public string RepoUrl { get; private set; }

        public string LinkType { get; private set; }

        public string[] Links { get; private set; }

        public bool Handled { get; set; }
    }

    /// <summary>The context menu requests of web pages.</summary>
    public partial class WebBrowserEventMediator
    {
        public event EventHandler<WebBrowserMenuCommandEventArgs> WebBrowserMenuCommandEvent;

        public event EventHandler<WebBrowserFavoritesRequestEventArgs> WebBrowserFavoritesRequestEvent;

        public void RaiseWebBrowserMenuCommandEvent(object sender, WebBrowserMenuCommandEventArgs e)
        {
            EventHandler<WebBrowserMenuCommandEventArgs> handler = WebBrowserMenuCommandEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public void RaiseWebBrowserFavoritesRequestEvent(object sender, WebBrowserFavoritesRequestEventArgs e)
        {
            EventHandler<WebBrowserFavoritesRequestEventArgs> handler = WebBrowserFavoritesRequestEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public event EventHandler<WebBrowserMenuRequestEventArgs> WebBrowserMenuRequestEvent;

        public void RaiseWebBrowserMenuRequestEvent(object sender, WebBrowserMenuRequestEventArgs e)
        {
            EventHandler<WebBrowserMenuRequestEventArgs> handler = WebBrowserMenuRequestEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
