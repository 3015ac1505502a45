using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.workitem.ui.utils
{
    /// <summary>
    /// A link in the text of a list attribute: either a link to a URL (a link attribute's entry,
    /// opened in the IDE or the browser when clicked), or "More" whose tool tip lists the entries
    /// that were not shown.
    /// </summary>
    public class LinkAttributeData : Hyperlink
    {
        private readonly Visual parent;
        private readonly string url;

        /// <summary>"More": the entries not shown are listed in the tool tip.</summary>
        public LinkAttributeData(Visual parent, Inline text, List<string> hiddenEntries, string repositoryId, string workItemId)
            : base(text)
        {
            this.parent = parent;
            RepositoryId = repositoryId;
            WorkItemId = workItemId;
            HiddenEntries = hiddenEntries ?? new List<string>();
            ToolTip = string.Join(Environment.NewLine, HiddenEntries.ToArray());
        }

        /// <summary>A link to the URL, labelled with the comment.</summary>
        public LinkAttributeData(Visual parent, Inline text, string repositoryId, string comment, string url)
            : base(text)
        {
            this.parent = parent;
            this.url = url;
            RepositoryId = repositoryId;
            HiddenEntries = new List<string>();
            ToolTip = string.IsNullOrEmpty(comment) ? url : comment;
            Uri uri;
            if (Uri.TryCreate(url ?? string.Empty, UriKind.Absolute, out uri))
            {
                NavigateUri = uri;
            }
            Click += OnClick;
        }

        public string RepositoryId { get; private set; }

        public string WorkItemId { get; private set; }

        public List<string> HiddenEntries { get; private set; }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(url))
            {
                // A part that opens such URLs in the IDE does so; otherwise the browser shows it.
                if (!OpenUrlListenerRegistry.DefaultInstance.NotifyListeners(parent, url) && NavigateUri != null)
                {
                    com.ibm.team.workitem.ui.web.internalimpl.VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(NavigateUri);
                }
                e.Handled = true;
            }
        }
    }
}
