using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace com.ibm.team.foundation.ui.usercontrols.expander
{
    /// <summary>
    /// The sections of an expander list, kept in order of their placement priority, the lowest
    /// first; sections of equal priority keep the order they were added in.
    /// </summary>
    public class SectionCollection : ObservableCollection<ExpanderItem>
    {
        /// <summary>
        /// Puts each of the items at its place by priority, after the sections of the same
        /// priority that are already in.
        /// </summary>
        public void AddAndSortList(List<ExpanderItem> items)
        {
            foreach (ExpanderItem item in items)
            {
                int index = Count;
                while (index > 0 && this[index - 1].Priority > item.Priority)
                {
                    index--;
                }
                Insert(index, item);
            }
        }
    }
}
