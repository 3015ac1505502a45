/*
 * Represents an UNRESOLVED tree node under a given parent that holds GetChildrenInBackground
 * callbacks subscribed through the ChildrenProviders event. Subscriptions are applied without
 * locks, and AddChildrenProviderDelegates copies the current subscribers into a list the caller
 * supplies.
 */
using System.Collections.Generic;
using com.ibm.team.filesystem.changeset.resources;
using System.Threading;
using com.ibm.team.foundation.ui;
using System;

namespace com.ibm.team.filesystem.changeset.data
{
    public class UnresolvedChildrenPlaceholderItem : ChangesetTreeItem
    {
        /// <summary>
        /// Backing field for the event; it is null while nothing is subscribed.
        /// </summary>
        private PendingChildrenComputer.GetChildrenInBackground childrenProviders;
        public event PendingChildrenComputer.GetChildrenInBackground ChildrenProviders
        {
            add
            {
                PendingChildrenComputer.GetChildrenInBackground previousHandler, handler;
                previousHandler = this.childrenProviders;
                // Reads the field, builds the combined delegate, and stores it only if the field
                // still holds what was read. If another thread changed it in between,
                // CompareExchange returns the newer value and the loop retries on it, so no
                // concurrent subscription is lost.
                do
                {
                    handler = previousHandler;
                    PendingChildrenComputer.GetChildrenInBackground newHandler = (PendingChildrenComputer.GetChildrenInBackground)Delegate.Combine(handler, value);
                    previousHandler = Interlocked.CompareExchange(ref this.childrenProviders, newHandler, handler);
                }
                while (previousHandler != handler);
            }
            remove
            {
                PendingChildrenComputer.GetChildrenInBackground previousHandler, handler;
                previousHandler = this.childrenProviders;
                // Same retry loop as add. Delegate.Remove yields null once the last handler is
                // gone, which leaves the field null.
                do
                {
                    handler = previousHandler;
                    PendingChildrenComputer.GetChildrenInBackground newHandler = (PendingChildrenComputer.GetChildrenInBackground)Delegate.Remove(handler, value);
                    previousHandler = Interlocked.CompareExchange(ref this.childrenProviders, newHandler, handler);
                }
                while (previousHandler != handler);
            }
        }
        /// <summary>
        /// Takes its display name from the Pending resource string.
        /// </summary>
        public UnresolvedChildrenPlaceholderItem(ChangesetTreeItem parent) : base(ChangeSetExplorerResources.Pending, null, ChangesetTreeItemType.UNRESOLVED, parent)
        {
        }

        public UnresolvedChildrenPlaceholderItem(ChangesetTreeItem parent, String name) : base(name, null, ChangesetTreeItemType.UNRESOLVED, parent)
        {
        }

        internal void AddChildrenProviderDelegates(List<System.Delegate> result)
        {
            // With no subscribers the list is left untouched; otherwise each handler is appended
            // in subscription order.
            if (this.childrenProviders != null)
            {
                result.AddRange(this.childrenProviders.GetInvocationList());
            }
        }
    }
}
