using System;
using System.Collections.Generic;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.ui.richhover;
using com.ibm.team.workitem.ui.editors.presentation;

namespace com.ibm.team.workitem.ui.editors.data
{
    /// <summary>
    /// A group of the links tree of the work item editor: one link type at one end (source or
    /// target), with its links as children.
    /// </summary>
    public class EditorLinksGroupItem : TreeItem
    {
        public EditorLinksGroupItem(string name, string linkTypeId, bool isEndSource, Uri icon, TreeItem parent, EditorLinksDataFields fields)
            : base(name, icon, parent, fields)
        {
            LinksGroupItemId = linkTypeId;
            IsEndSource = isEndSource;
            Fields = fields;
        }

        /// <summary>The link type's id.</summary>
        public string LinksGroupItemId { get; private set; }

        /// <summary>True when the links of the group are at the source end of the link type.</summary>
        public bool IsEndSource { get; private set; }

        /// <summary>The link type as the editor presentation describes it.</summary>
        public EditorLinksDataFields Fields { get; private set; }
    }

    /// <summary>
    /// A link of the links tree: its label, icon and web address; the handle is what it links to
    /// (a work item wrapper, an item id, the data of another application's resource).
    /// </summary>
    public class EditorLinksTreeItem : TreeItem
    {
        public EditorLinksTreeItem(string name, Uri icon, Uri linkUri, TreeItem parent, object handle)
            : base(name, icon, parent, handle)
        {
            LinkUri = linkUri;
        }

        public Uri LinkUri { get; private set; }

        /// <summary>What the rich hover of the link shows (null: no hover).</summary>
        public RichHoverData HoverData { get; set; }
    }

    /// <summary>
    /// The order of the groups of the links tree: by name, then the source end before the target
    /// end.
    /// </summary>
    public class EditorLinksGroupItemComparer : IComparer<EditorLinksGroupItem>
    {
        public int Compare(EditorLinksGroupItem x, EditorLinksGroupItem y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            int byName = String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
            if (byName != 0)
            {
                return byName;
            }
            return y.IsEndSource.CompareTo(x.IsEndSource);
        }
    }
}
