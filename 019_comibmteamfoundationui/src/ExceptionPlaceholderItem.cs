using System;

namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// The child that stands in a tree for children that could not be computed: it shows the
    /// error's message and holds the error as its handle.
    /// </summary>
    public class ExceptionPlaceholderItem : TreeItem
    {
        public ExceptionPlaceholderItem(TreeItem parent, Exception error)
            : base(error.Message, null, parent, error)
        {
        }
    }
}
