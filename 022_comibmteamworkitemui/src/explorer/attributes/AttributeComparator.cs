/*
 * Orders WorkItemListViewItem objects by the single attribute named propertyName, ascending or
 * descending. An item without the attribute, or with a null value for it, sorts after the others
 * when ascending and before them when descending. Custom attribute values come from the item's
 * CustomAttributes dictionary. Predefined ones are mapped to a property name and read by
 * reflection. The values are compared through IComparable or IComparer, and the sign is flipped
 * for descending order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.ibm.team.workitem.ui.explorer;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.explorer.attributes
{
    //
    //Comparator intended for comparing WorkItemListViewItems.
    //
    public class AttributeComparator : Comparer<Object>
    {
        private readonly string propertyName;
        private readonly bool ascending;

        public AttributeComparator(string propertyName, bool ascending)
        {
            this.propertyName = propertyName;
            this.ascending = ascending;
        }

        public string PropertyName
        {
            get { return propertyName; }
        }

        public bool Ascending
        {
            get { return ascending; }
        }

        public override int Compare(Object x, Object y)
        {
            WorkItemListViewItem item1 = (WorkItemListViewItem)x;
            WorkItemListViewItem item2 = (WorkItemListViewItem)y;

            // A missing attribute is not read at all, so later lookups only happen when both items
            // have it.
            bool containsAttr1 = item1.ContainsAttribute(PropertyName);
            bool containsAttr2 = item2.ContainsAttribute(PropertyName);

            if (!containsAttr1 && !containsAttr2)
            {
                return 0;
            }
            // Ascending with only x missing returns 1, so x goes after y; descending returns -1
            // and puts it first.
            if (!containsAttr1)
            {
                if (Ascending)
                {
                    return 1;
                }
                return -1;
            }
            if (!containsAttr2)
            {
                if (Ascending)
                {
                    return -1;
                }
                return 1;
            }

            // Compare properties
            object obj1;
            object obj2;
            // Only the first item decides whether the attribute is custom, and both values are
            // then read the same way.
            if (item1.IsCustomAttribute(propertyName))
            {
                obj1 = item1.CustomAttributes[propertyName];
                obj2 = item2.CustomAttributes[propertyName];
            }
            else
            {
                // The predefined-attribute table maps the attribute name to a CLR property name,
                // which reflection then reads from each item's runtime type.
                string fieldName = WorkItemListViewItem.GetPredefinedAttributes()[PropertyName];
                System.Reflection.PropertyInfo prop1 = x.GetType().GetProperty(fieldName);
                System.Reflection.PropertyInfo prop2 = y.GetType().GetProperty(fieldName);

                obj1 = prop1.GetValue(x, null);
                obj2 = prop2.GetValue(y, null);
            }

            // Null values are placed like missing attributes, so nulls and absent attributes end
            // up on the same side.
            if (obj1 == null && obj2 == null)
            {
                return 0;
            }
            else if (obj1 == null)
            {
                if (Ascending)
                {
                    return 1;
                }
                return -1;
            }
            else if (obj2 == null)
            {
                if (Ascending)
                {
                    return -1;
                }
                return 1;
            }
            else if (obj1 is IComparable)
            {
                // Descending order negates the result, so a CompareTo result of -1 becomes 1.
                int returnValue = ((IComparable)obj1).CompareTo(obj2);
                if (!Ascending)
                {
                    return returnValue * -1;
                }
                return returnValue;
            }
            else if (obj1 is IComparer)
            {
                // obj1 acts as its own comparer and receives both values.
                int returnValue = ((IComparer)obj1).Compare(obj1, obj2);
                if (!Ascending)
                {
                    return returnValue * -1;
                }
                return returnValue;
            }
            else
            {
                // A value that is neither IComparable nor IComparer cannot be ordered, so an
                // ArgumentException carrying the value's type name is thrown.
                throw new ArgumentException(WorkItemUIResources.AttributeComparator_COMPARE_ERROR, obj1.GetType().ToString());
            }
        }

    }
}
