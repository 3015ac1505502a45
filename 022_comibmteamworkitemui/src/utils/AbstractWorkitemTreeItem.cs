using System;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.workitem.ui.utils
{
    /// <summary>
    /// A tree node for a work item that knows whether its work item is the current one (the
    /// views show the current work item in bold).
    /// </summary>
    public abstract class AbstractWorkitemTreeItem : TreeItem
    {
        private bool isCurrent;

        protected AbstractWorkitemTreeItem(string displayName, Uri icon, TreeItem parent, object handle)
            : base(displayName, icon, parent, handle)
        {
        }

        /// <summary>Whether the node's work item is the current work item.</summary>
        public bool IsCurrent
        {
            get { return isCurrent; }
            set
            {
                if (isCurrent != value)
                {
                    isCurrent = value;
                    OnPropertyChanged("IsCurrent");
                }
            }
        }
    }
}
