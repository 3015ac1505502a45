using System;

namespace com.ibm.team.filesystem.ui.filters
{
    /// <summary>
    /// The kind of items that a filter selection is made for.
    /// </summary>
    public enum BaseFilterType
    {
        CHANGE_SET
    }

    /// <summary>
    /// The sub-filters of a selection; several may be set at once.
    /// </summary>
    [Flags]
    public enum SubFilterType
    {
        NONE = 0,
        PROJECT_FILTER = 1
    }

    /// <summary>
    /// A filter selection: the kind of items and the sub-filters chosen for them.
    /// </summary>
    public class SubFilterArgs : EventArgs
    {
        public readonly BaseFilterType baseType;
        public readonly SubFilterType subType;

        public SubFilterArgs(BaseFilterType baseType, SubFilterType subType)
        {
            this.baseType = baseType;
            this.subType = subType;
        }
    }

    /// <summary>
    /// A filter of the pending changes items: it contributes itself when a filter selection is
    /// made, and compares the items while it is set.
    /// </summary>
    public interface IPCFilterInterface
    {
        void FilterItem_ContributeFilter(object sender, SubFilterArgs e);

        void FilterItem_CompareItem(object sender, EventArgs e);
    }

    /// <summary>
    /// Tells the filters of a new filter selection, so that each sets or clears itself.
    /// </summary>
    public static class FilterSelection
    {
        public static event EventHandler<SubFilterArgs> RegisterFilter;
    }

    /// <summary>
    /// The sub-filters that are set, and the comparison of one item with them: each filter that
    /// is set compares the item and marks it matched when the filter takes it out.
    /// </summary>
    public static class FilterItem
    {
        private static readonly object sync = new object();
        private static SubFilterType activeFilters = SubFilterType.NONE;
        [ThreadStatic]
        private static bool itemMatched;

        public static event EventHandler<EventArgs> CompareItem;

        public static void SetFilter(SubFilterType filter)
        {
            lock (sync)
            {
                activeFilters |= filter;
            }
        }

        public static void ClearFilter(SubFilterType filter)
        {
            lock (sync)
            {
                activeFilters &= ~filter;
            }
        }

        /// <summary>
        /// Called by a filter, while it compares an item, to take the item out.
        /// </summary>
        public static void SetItemMatched()
        {
            itemMatched = true;
        }
    }
}
