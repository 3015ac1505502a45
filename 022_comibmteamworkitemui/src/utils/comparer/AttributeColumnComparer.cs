/*
 * Orders attribute columns by their attribute labels using string.CompareTo, which compares by the
 * current culture's rules.
 */
using System.Windows;
using System;
using System.Collections;
using com.ibm.team.workitem.ui.explorer.attributes;
using System.Collections.Generic;

namespace com.ibm.team.workitem.ui.utils.comparer
{
    public class AttributeColumnComparer : IComparer<AttributeColumn>
    {     
        public int Compare(AttributeColumn x, AttributeColumn y)
        {
            return x.Attribute.Label.CompareTo(y.Attribute.Label);
        }
    }
}
