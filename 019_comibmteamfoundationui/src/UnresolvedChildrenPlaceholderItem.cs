using System;
using System.Collections.Generic;
using System.Threading;
using com.ibm.team.foundation.ui.resources;

namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// The child that an item holds while its children are not known yet, so the item shows an
    /// expander. When the item is expanded, PendingChildrenComputer asks its own providers and
    /// those of this placeholder for the children, and puts them in the placeholder's place.
    /// </summary>
    public class UnresolvedChildrenPlaceholderItem : TreeItem
    {
        private PendingChildrenComputer.GetChildrenInBackground childrenProviders;

        public UnresolvedChildrenPlaceholderItem(TreeItem parent)
            : base(UiUtilsResources.Pending_Children, null, parent, null)
        {
        }

        public event PendingChildrenComputer.GetChildrenInBackground ChildrenProviders
        {
            add
            {
                lock (this)
                {
                    childrenProviders = (PendingChildrenComputer.GetChildrenInBackground)Delegate.Combine(childrenProviders, value);
                }
            }
            remove
            {
                lock (this)
                {
                    childrenProviders = (PendingChildrenComputer.GetChildrenInBackground)Delegate.Remove(childrenProviders, value);
                }
            }
        }

        /// <summary>
        /// Set once a computation has taken this placeholder, so it is computed once.
        /// </summary>
        internal int Taken;

        internal void AddChildrenProviderDelegates(List<Delegate> result)
        {
            PendingChildrenComputer.GetChildrenInBackground providers = childrenProviders;
            if (providers != null)
            {
                result.AddRange(providers.GetInvocationList());
            }
        }
    }
}
