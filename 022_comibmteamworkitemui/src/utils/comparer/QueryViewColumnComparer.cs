/*
 * Orders query view columns by ascending SortOrder, so a column with SortOrder 1 comes before one
 * with SortOrder 3.
 */
using System.Windows;
using System;
using System.Collections;
using com.ibm.team.workitem.ui.explorer.internalimpl.queries;
using System.Collections.Generic;

namespace com.ibm.team.workitem.ui.utils.comparer
{
    class QueryViewColumnComparer : IComparer<QueryViewColumn>
    {        
        public int Compare(QueryViewColumn x, QueryViewColumn y)
        {
            return x.SortOrder.CompareTo(y.SortOrder);
        }
    }
}
