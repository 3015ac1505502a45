/*
 * Sorts and filters the default collection view over the list's ItemsSource. Sorting replaces any
 * earlier ordering with an AttributeComparator for the chosen property and direction. Filtering
 * builds an equality predicate over one column's cell content and installs it on the view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.foundation.ui;
using System.ComponentModel;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;

namespace com.ibm.team.workitem.ui.usercontrols
{
    public class WorkItemSortableListView : SortableAndFilterableListView
    {
        protected override void Sort(String sortBy, ListSortDirection direction)
        {
            // CollectionViewSource.GetDefaultView returns the same shared view for a given source,
            // so sort and filter both apply to that one view.
            ListCollectionView lcv = (ListCollectionView)CollectionViewSource.GetDefaultView(ItemsSource);

            if (lcv != null)
            {
                try
                {
                    // The comparator replaces any earlier CustomSort, and its flag is true only
                    // for Ascending; Refresh then re-sorts the view with it.
                    lcv.CustomSort = new AttributeComparator(sortBy, direction.Equals(ListSortDirection.Ascending));
                    lcv.Refresh();
                }
                catch (Exception e)
                {
                    // A failure is logged as a warning and not rethrown, so the list stays usable.
                    RTCTrace.Msg(TraceLevel.Warning, "Error Registering Sort Description for property" + sortBy);
                    RTCTrace.Msg(TraceLevel.Warning, e);
                }
            }
        }

        /// <summary>
        /// Keeps rows whose cell content equals filterValue. A null cell value matches only a null
        /// filterValue.
        /// </summary>
        protected override void Filter(GridViewColumn filterColumn, object filterValue)
        {
            Predicate<object> predicate = delegate(object target)
            {
                // CellContentProvider supplies the value compared for each row and column.
                object sourceValue = CellContentProvider(target, filterColumn);
                if (object.Equals(sourceValue, filterValue))
                {
                    return true;
                }
                return false;
            };
            Filter(predicate);
        }
        
        /// <summary>
        /// Public so callers can install any predicate; on a view that cannot filter the call does
        /// nothing, and each call replaces the previous filter.
        /// </summary>
        public void Filter(Predicate<object> predicate)
        {
            ICollectionView icv = CollectionViewSource.GetDefaultView(ItemsSource);
            if (icv != null && icv.CanFilter)
            {
                icv.Filter = predicate;
            }
        }
    }
}
