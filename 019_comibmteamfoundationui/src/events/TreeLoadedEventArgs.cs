using System;
using System.Collections.Generic;

namespace com.ibm.team.foundation.ui.events
{
    /// <summary>
    /// Tells that a tree has loaded its top items.
    /// </summary>
    public class TreeLoadedEventArgs : EventArgs
    {
        public TreeLoadedEventArgs(TreeItems items)
        {
            this.items = items;
        }

        /// <summary>
        /// The top items of the tree.
        /// </summary>
        public readonly TreeItems items;
    }
}
