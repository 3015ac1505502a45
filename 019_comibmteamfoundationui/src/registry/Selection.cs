using System;
using System.Collections.Generic;
using System.Windows;

namespace com.ibm.team.foundation.ui.registry
{
    /// <summary>
    /// The elements selected in a view, with the view they were selected in. Menu contributions
    /// decide from it which items to offer.
    /// </summary>
    public class Selection
    {
        private Selection(DependencyObject parentView, object[] selectedElements)
        {
            ParentView = parentView;
            SelectedElements = selectedElements;
        }

        /// <summary>
        /// The view the selection was made in; handlers use it as the parent of their dialogs.
        /// </summary>
        public DependencyObject ParentView { get; private set; }

        public object[] SelectedElements { get; private set; }

        public int Count
        {
            get { return SelectedElements.Length; }
        }

        /// <summary>
        /// True when the selection is not empty and each element is of the type (or derives from it).
        /// </summary>
        public bool AreAllOfType(Type type)
        {
            if (SelectedElements.Length == 0)
            {
                return false;
            }
            foreach (object element in SelectedElements)
            {
                if (!type.IsInstanceOfType(element))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Null elements are left out.
        /// </summary>
        public static Selection Create<T>(DependencyObject parentView, IEnumerable<T> elements)
        {
            List<T> list = new List<T>();
            if (elements != null)
            {
                foreach (T element in elements)
                {
                    if (element != null)
                    {
                        list.Add(element);
                    }
                }
            }
            // An array of T, so that a contribution can take the elements as T[].
            T[] array = list.ToArray();
            return new Selection(parentView, (object)array as object[] ?? Array.ConvertAll(array, element => (object)element));
        }

        /// <summary>
        /// A selection of the one element, or an empty one when it is null.
        /// </summary>
        public static Selection CreateFromSingle(DependencyObject parentView, object element)
        {
            return new Selection(parentView, element == null ? new object[0] : new object[] { element });
        }
    }
}
