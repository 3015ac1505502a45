using System.Collections.Generic;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.ui.itemssources;

namespace com.ibm.team.scm.ui.editors.workspace
{
    /// <summary>
    /// Utilities for the Workspace editor's smart tray and related components.
    /// </summary>
    internal class WorkspaceEditorUtil
    {
        #region Functions

        /// <summary>
        /// Given a UUID of a component, removes that component from the WorkerThreadObservableCollection.
        /// </summary>
        /// <param name="childList">Child list.</param>
        /// <param name="compId">Component ID.</param>
        internal static void RemoveComponentById(WorkerThreadObservableCollection<ListBox_ComponentDetailItem> childList, string compId)
        {
            // Only the first item whose ID matches is removed. Removal waits until the loop has
            // ended so the collection is not changed while it is being enumerated.
            ListBox_ComponentDetailItem remove = null;

            foreach (ListBox_ComponentDetailItem item in childList)
            {
                // Items with a null ComponentId never match by ID; RemoveComponentByName is what
                // removes those. Equals is an ordinal, case-sensitive comparison.
                if ((item.ComponentId != null) && (item.ComponentId.Equals(compId)))
                {
                    remove = item;
                    break;
                }
            }

            if (remove != null)
            {
                childList.Remove(remove);
            }
        }

        /// <summary>
        /// Given a UUID of a flow target, removes that flow target from the WorkerThreadObservableCollection.
        /// </summary>
        /// <param name="childList">Child list.</param>
        /// <param name="flowId">Flow target ID.</param>
        internal static void RemoveFlowTargetById(WorkerThreadObservableCollection<ListBox_FlowTargetDetailItem> childList, string flowId)
        {
            ListBox_FlowTargetDetailItem remove = null;

            foreach (ListBox_FlowTargetDetailItem item in childList)
            {
                if ((item.Handle.ItemId != null) && (item.Handle.ItemId.Equals(flowId)))
                {
                    remove = item;
                    break;
                }
            }

            if (remove != null)
            {
                childList.Remove(remove);
            }
        }

        /// <summary>
        /// Given the name of a component, removes that component from the WorkerThreadObservableCollection.
        /// </summary>
        /// <param name="childList">Child list.</param>
        /// <param name="name">Component name.</param>
        internal static void RemoveComponentByName(WorkerThreadObservableCollection<ListBox_ComponentDetailItem> childList, string name)
        {
            List<ListBox_ComponentDetailItem> removeList = new List<ListBox_ComponentDetailItem>();

            foreach (ListBox_ComponentDetailItem item in childList)
            {
                // Only items without a ComponentId are matched by name. The break means at most
                // one item is removed, the first match, even though a list is collected.
                if ((item.ComponentId == null) && (item.Name.Equals(name)))
                {
                    removeList.Add(item);
                    break;
                }
            }

            foreach (ListBox_ComponentDetailItem item2 in removeList)
            {
                childList.Remove(item2);
            }
        }

        /// <summary>
        /// Given an ObservableList an element and its name, places that element in the list based on the name.
        /// </summary>
        /// <param name="childList">Child list to insert into.</param>
        /// <param name="newChild">New component to insert in its place.</param>
        public static void InsertComponentByName(WorkerThreadObservableCollection<ListBox_ComponentDetailItem> childList, ListBox_ComponentDetailItem newChild)
        {
            int count = 0;
            int comp;
            // This assumes the list is already sorted by name. The new item goes after every item
            // whose name compares less than or equal to its own, so equal names keep their
            // insertion order. For example, with ["a", "c", "c"], "b" goes at index 1 and "c" at
            // index 3. An empty list gives index 0.
            foreach (ListBox_ComponentDetailItem item in childList)
            {
                // String.CompareTo uses the current culture, so the order can differ between
                // locales.
                comp = item.Name.CompareTo(newChild.Name);
                if (comp > 0)

                {
                    break;
                }
                count++;
            }
            // count is at most childList.Count, so Insert stays in range and appends when no name
            // is greater.
            childList.Insert(count, newChild);
        }

        /// <summary>
        /// Given an ObservableList an element and its name, places that element in the list based on the name.
        /// </summary>
        /// <param name="childList">Child list to insert into.</param>
        /// <param name="newChild">New flow target to insert in its place.</param>
        public static void InsertFlowTargetByName(WorkerThreadObservableCollection<ListBox_FlowTargetDetailItem> childList, ListBox_FlowTargetDetailItem newChild)
        {
            int count = 0;
            int comp;
            // Uses the same ordering rule as InsertComponentByName, applied to flow target names.
            foreach (ListBox_FlowTargetDetailItem item in childList)
            {
                comp = item.Name.CompareTo(newChild.Name);
                if (comp > 0)
                {
                    break;
                }
                count++;
            }
            childList.Insert(count, newChild);
        }

        /// <summary>
        /// Renames the specified component in childList if it exists.
        /// </summary>
        /// <param name="childList">Child list.</param>
        /// <param name="componentId">Component ID.</param>
        /// <param name="newName">New name.</param>
        internal static void RenameComponent(WorkerThreadObservableCollection<ListBox_ComponentDetailItem> childList, string componentId, string newName)
        {
            // Find the component in the list
            ListBox_ComponentDetailItem compItemFound = null;
            foreach (ListBox_ComponentDetailItem compItem in childList)
            {
                if ((compItem.ComponentId != null) && compItem.ComponentId.Equals(componentId))
                {
                    compItemFound = compItem;
                    break;
                }
            }

            // If the ID is not in the list, nothing changes.
            if (compItemFound != null)
            {
                // Update the UI
                compItemFound.Rename(newName);

                // Remove by ID (we will reinsert it in its correct place)
                RemoveComponentById(childList, compItemFound.ComponentId);

                // Reinsert it back into the list
                InsertComponentByName(childList, compItemFound);
            }
        }

        #endregion
    }
}
