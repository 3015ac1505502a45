/*
 * Merges contributed menu items into a WPF item collection. Contributions come from the registry
 * for the selection, plus any extra items the caller passes in, and Merge then rebuilds the target
 * collection. It splits the current items into plain ones, which keep their order at the front,
 * and grouped ones. The grouped ones are sorted together with the new contributions. Then the
 * collection is refilled, with separators inserted at group boundaries. Merge drops the separators
 * it inserted on the previous call, so merging the same menu again does not pile up separators.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.foundation.ui.registry
{
    /// <summary>
    /// Fills menus with the items that the registered contributions offer for a selection. The
    /// items a menu holds already that are not contributed stay first; then come the contributed
    /// items by group, a separator between two groups, and by relevance within a group, the
    /// highest first. A separator made by CreateSeparator opens its group.
    /// </summary>
    public static class ContextMenuHelper
    {
        public static ContributedMenuItem[] GetContextMenuItemContributions(Selection selection)
        {
            List<ContributedMenuItem> items = new List<ContributedMenuItem>();
            // The registry appends to the list in its own order, and SortByGroup keeps that order
            // among items that tie.
            MenuContributionRegistry.INSTANCE.CollectContextMenuItemContributions(selection, items);
            return items.ToArray();
        }

        public static void ContributeItemsToContextMenu(Selection selection, ContextMenu menu)
        {
            ContributeItemsToContextMenu(selection, null, menu);
        }

        /// <summary>
        /// additionalItems, which may be null, are placed with the selection's contributions.
        /// </summary>
        public static void ContributeItemsToContextMenu(Selection selection, ContributedMenuItem[] additionalItems, ContextMenu menu)
        {
            List<ContributedMenuItem> items = new List<ContributedMenuItem>(GetContextMenuItemContributions(selection));
            if (additionalItems != null)
            {
                items.AddRange(additionalItems);
            }
            Merge(menu.Items, items);
        }

        public static void ContributeItemsToMenuItem(Selection selection, MenuItem menuItem)
        {
            Merge(menuItem.Items, new List<ContributedMenuItem>(GetContextMenuItemContributions(selection)));
        }

        public static Separator CreateSeparator(MenuGroup group)
        {
            return new GroupSeparator(group);
        }

        private static void Merge(ItemCollection target, List<ContributedMenuItem> added)
        {
            List<object> plain = new List<object>();
            List<object> grouped = new List<object>();
            foreach (object item in target)
            {
                // Separators that an earlier Merge inserted are discarded here and rebuilt below.
                if (item is AutoSeparator)
                {
                    continue;
                }
                // Contributed items and group separators already in the menu are re-sorted
                // together with the new ones. Anything else stays ahead of them in its current
                // order.
                if (item is ContributedMenuItem || item is GroupSeparator)
                {
                    grouped.Add(item);
                }
                else
                {
                    plain.Add(item);
                }
            }
            foreach (ContributedMenuItem item in added)
            {
                // Contains stops an item that is already in the menu from being added twice when
                // it is contributed again.
                if (!grouped.Contains(item))
                {
                    grouped.Add(item);
                }
                // A contribution's command bindings sit on its item, so the command is routed
                // from there.
                if (item.CommandBindings.Count > 0 && item.CommandTarget == null)
                {
                    item.CommandTarget = item;
                }
            }
            List<object> sorted = SortByGroup(grouped);
            target.Clear();
            foreach (object item in plain)
            {
                target.Add(item);
            }
            MenuGroup? lastGroup = null;
            foreach (object item in sorted)
            {
                MenuGroup group = GroupOf(item);
                // lastGroup is null for the first sorted item, so that item starts a group
                // whenever plain items precede it. For example, plain [A] with sorted [x in g1, y
                // in g2] gives A, separator, x, separator, y.
                bool startsGroup = target.Count > 0 && (lastGroup == null || lastGroup.Value != group);
                // No separator is inserted when the item is a separator itself or the last item
                // added already is one.
                if (startsGroup && !(item is Separator) && !(target[target.Count - 1] is Separator))
                {
                    target.Add(new AutoSeparator());
                }
                target.Add(item);
                lastGroup = group;
            }
        }

        /// <summary>
        /// A stable sort: by group, a group's separator first, then by relevance, the highest first.
        /// </summary>
        private static List<object> SortByGroup(List<object> items)
        {
            List<KeyValuePair<int, object>> indexed = new List<KeyValuePair<int, object>>();
            for (int i = 0; i < items.Count; i++)
            {
                indexed.Add(new KeyValuePair<int, object>(i, items[i]));
            }
            // List.Sort is not stable, so the original index breaks ties and keeps the sort
            // stable.
            indexed.Sort(delegate(KeyValuePair<int, object> a, KeyValuePair<int, object> b)
            {
                int c = GroupOf(a.Value).CompareTo(GroupOf(b.Value));
                if (c == 0)
                {
                    // The operands are swapped, so higher relevance sorts first.
                    c = RankOf(b.Value).CompareTo(RankOf(a.Value));
                }
                return c != 0 ? c : a.Key.CompareTo(b.Key);
            });
            List<object> result = new List<object>();
            foreach (KeyValuePair<int, object> entry in indexed)
            {
                result.Add(entry.Value);
            }
            return result;
        }

        private static MenuGroup GroupOf(object item)
        {
            GroupSeparator separator = item as GroupSeparator;
            // Grouped lists hold only GroupSeparators and ContributedMenuItems, so the cast holds
            // here.
            return separator != null ? separator.Group : ((ContributedMenuItem)item).MenuGroup;
        }

        private static long RankOf(object item)
        {
            ContributedMenuItem menuItem = item as ContributedMenuItem;
            // Relevance is an int, so long.MaxValue ranks a group separator above every item of
            // its group. Sorted by descending relevance, the separator therefore opens its group.
            return menuItem != null ? menuItem.Relevance : long.MaxValue;
        }

        private class GroupSeparator : Separator
        {
            public GroupSeparator(MenuGroup group)
            {
                Group = group;
            }

            public MenuGroup Group { get; private set; }
        }

        /// <summary>
        /// This type marks the separators that Merge inserted, so the next Merge can tell them
        /// apart from separators the caller added.
        /// </summary>
        private class AutoSeparator : Separator
        {
        }
    }
}
