/*
 * Builds the group-by submenu for one dashboard query section and tracks which grouping is chosen.
 * CreateMenu must run first: it creates one checkable item per GroupByType value, tags each item
 * with its value, wires them all to one click handler, checks the initial choice and returns them
 * under a single parent item. A click clears every check mark, re-checks the clicked choice, and
 * only when the choice differs from GroupBy writes the section's preferences and asks the
 * section's view to regroup. GetGroupbyType turns stored preference text back into a GroupByType,
 * falling back to no grouping.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using com.ibm.team.foundation.ui.usercontrols.expander;
using com.ibm.team.workitem.ui.teamdashboard.view;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.teamdashboard
{
    public class QuerySectionGroupbyMenuMannager
    {
        /// <summary>
        /// One checkable item per grouping choice; they stay null until CreateMenu runs, and
        /// SetChekMenuItem dereferences them directly, so it must not be called before then.
        /// </summary>
        private System.Windows.Controls.MenuItem noGrouping;
        private System.Windows.Controls.MenuItem owner;
        private System.Windows.Controls.MenuItem plannedFor;
        private System.Windows.Controls.MenuItem type;
        private System.Windows.Controls.MenuItem creator;
        private System.Windows.Controls.MenuItem priority;
        private System.Windows.Controls.MenuItem severity;
        private System.Windows.Controls.MenuItem foundIn;
        private System.Windows.Controls.MenuItem status;
        private System.Windows.Controls.MenuItem tags;

        /// <summary>
        /// Holds every item CreateMenu creates, so a click can clear all check marks in one pass.
        /// </summary>
        private List<System.Windows.Controls.MenuItem> menuItems;
        /// <summary>
        /// Section whose view is regrouped and whose preferences are rewritten when the choice
        /// changes; while it is null a click only updates GroupBy and the check marks.
        /// </summary>
        private DynamicContentExpanderItem parentQuerySection;

        public QuerySectionGroupbyMenuMannager()
        {
            parentQuerySection = null;
            // Starts at no grouping; CreateMenu replaces this with the caller's default.
            GroupBy = GroupByType.NO_GROUPING;
            menuItems = new List<MenuItem>();
        }

        /// <summary>
        /// Current grouping; only CreateMenu and the click handler change it, since the setter is
        /// private.
        /// </summary>
        public GroupByType GroupBy
        {
            get;
            private set;
        }

        public MenuItem CreateMenu(DynamicContentExpanderItem querySection, GroupByType defaultCheck)
        {
            this.GroupBy = defaultCheck;
            this.parentQuerySection = querySection;

            // Create a no grouping menuitem
            noGrouping = new MenuItem();
            noGrouping.Header = WorkItemUIResources.MyDashboardGroupByMenu_NoGrouping;
            noGrouping.IsCheckable = true;
            noGrouping.IsChecked = false;
            noGrouping.Tag = GroupByType.NO_GROUPING;
            // All items share GroupMenuClick, and the Tag set just above is the only thing that
            // tells the handler which choice was clicked.
            noGrouping.Click += new RoutedEventHandler(GroupMenuClick);
            menuItems.Add(noGrouping);

            owner = new MenuItem();
            owner.IsCheckable = true;
            owner.IsChecked = false;
            owner.Header = WorkItemUIResources.MyDashboardGroupByMenu_Owner;
            owner.Tag = GroupByType.OWNER;
            owner.Click += new RoutedEventHandler(GroupMenuClick);
            menuItems.Add(owner);

            plannedFor = new MenuItem();
            plannedFor.IsCheckable = true;
            plannedFor.IsChecked = false;
            plannedFor.Tag = GroupByType.PLANNED_FOR;
            plannedFor.Header = WorkItemUIResources.MyDashboardGroupByMenu_PlannedFor;
            plannedFor.Click += new RoutedEventHandler(GroupMenuClick);
            menuItems.Add(plannedFor);

            type = new MenuItem();
            type.IsCheckable = true;
            type.IsChecked = false;
            type.Tag = GroupByType.WI_TYPE;
            type.Header = WorkItemUIResources.MyDashboardGroupByMenu_Type;
            type.Click += new RoutedEventHandler(GroupMenuClick);
            menuItems.Add(type);

            creator = new MenuItem();
            creator.IsCheckable = true;
            creator.IsChecked = false;
            creator.Tag = GroupByType.CREATED_BY;
            creator.Header = WorkItemUIResources.MyDashboardGroupByMenu_Creator;
            creator.Click += new RoutedEventHandler(GroupMenuClick);
            menuItems.Add(creator);

            priority = new MenuItem();
            priority.IsCheckable = true;
            priority.IsChecked = false;
            priority.Tag = GroupByType.PRIORITY;
            priority.Header = WorkItemUIResources.MyDashboardGroupByMenu_Priority;
            priority.Click += new RoutedEventHandler(GroupMenuClick);
            menuItems.Add(priority);

            severity = new MenuItem();
            severity.IsCheckable = true;
            severity.IsChecked = false;
            severity.Tag = GroupByType.SEVERITY;
            severity.Header = WorkItemUIResources.MyDashboardGroupByMenu_Severity;
            severity.Click += new RoutedEventHandler(GroupMenuClick);
            menuItems.Add(severity);

            status = new MenuItem();
            status.IsCheckable = true;
            status.IsChecked = false;
            status.Tag = GroupByType.STATE;
            status.Header = WorkItemUIResources.MyDashboardGroupByMenu_State;
            status.Click += new RoutedEventHandler(GroupMenuClick);
            menuItems.Add(status);

            foundIn = new MenuItem();
            foundIn.IsCheckable = true;
            foundIn.IsChecked = false;
            foundIn.Tag = GroupByType.FOUND_IN;
            foundIn.Header = WorkItemUIResources.MyDashboardGroupByMenu_FoundIn;
            foundIn.Click += new RoutedEventHandler(GroupMenuClick);
            menuItems.Add(foundIn);

            tags = new MenuItem();
            tags.IsCheckable = true;
            tags.IsChecked = false;
            tags.Tag = GroupByType.TAGS;
            tags.Header = WorkItemUIResources.MyDashboardGroupByMenu_Tags;
            tags.Click += new RoutedEventHandler(GroupMenuClick);
            menuItems.Add(tags);

            // The items become a submenu of one parent item, in the order they were added (no
            // grouping, owner, planned for, type, creator, priority, severity, state, found in,
            // tags), which is not the enum's numeric order.
            MenuItem configure = new MenuItem();
            configure.Header = WorkItemUIResources.MyDashboardGroupByMenu;
            foreach (MenuItem menuItem in menuItems)
            {
                configure.Items.Add(menuItem);
            }

            // Runs after all ten items exist; every item was created unchecked, so exactly one
            // ends up checked.
            SetChekMenuItem(defaultCheck);

            return configure;
        }

        /// <summary>
        /// Only sets a check mark and never clears one, so callers clear the others first. A value
        /// outside the enum falls to the default branch and checks no grouping.
        /// </summary>
        private void SetChekMenuItem(GroupByType defaultCheck)
        {
            switch (defaultCheck)
            {
                case GroupByType.NO_GROUPING:
                    {
                        noGrouping.IsChecked = true;
                        break;
                    }
                case GroupByType.OWNER:
                    {
                        owner.IsChecked = true;
                        break;
                    }
                case GroupByType.PLANNED_FOR:
                    {
                        plannedFor.IsChecked = true;
                        break;
                    }
                case GroupByType.WI_TYPE:
                    {
                        type.IsChecked = true;
                        break;
                    }
                case GroupByType.CREATED_BY:
                    {
                        creator.IsChecked = true;
                        break;
                    }
                case GroupByType.FOUND_IN:
                    {
                        foundIn.IsChecked = true;
                        break;
                    }
                case GroupByType.PRIORITY:
                    {
                        priority.IsChecked = true;
                        break;
                    }
                case GroupByType.STATE:
                    {
                        status.IsChecked = true;
                        break;
                    }
                case GroupByType.SEVERITY:
                    {
                        severity.IsChecked = true;
                        break;
                    }
                case GroupByType.TAGS:
                    {
                        tags.IsChecked = true;
                        break;
                    }
                default:
                    {
                        noGrouping.IsChecked = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// A checkable menu item flips its own check mark when clicked, so clicking the item that
        /// was already checked would leave nothing checked; clearing every item and re-checking the
        /// clicked choice keeps exactly one checked.
        /// </summary>
        private void GroupMenuClick(object sender, RoutedEventArgs e)
        {
            // uncheck all the menu items
            foreach (MenuItem menuItem in menuItems)
            {
                menuItem.IsChecked = false;
            }

            if (sender is MenuItem)
            {
                // A sender whose Tag is not a GroupByType counts as no grouping.
                GroupByType gbt = ((MenuItem)sender).Tag is GroupByType ? (GroupByType)((MenuItem)sender).Tag : GroupByType.NO_GROUPING;
                SetChekMenuItem(gbt);

                // Clicking the current choice again does no preference write and no regrouping.
                if (gbt != GroupBy)
                {
                    GroupBy = gbt;

                    // need refresh the query section
                    if (parentQuerySection != null)
                    {
                        // Only a section hosting a MultipleQuerySectionView is refreshed; any
                        // other control leaves just the check marks and GroupBy changed.
                        if (parentQuerySection.Control is MultipleQuerySectionView)
                        {
                            MultipleQuerySectionView multipleView = parentQuerySection.Control as MultipleQuerySectionView;
                            // Arguments false, true: the stored query list is left alone and only
                            // the section's properties are rewritten; if no preference node exists
                            // yet, a new one goes into the persistence cache instead of being
                            // added.
                            QuerySectionManager.UpdateSectionPreferences(parentQuerySection, multipleView, false, true);
                            multipleView.GroupResultForNewGroupByField();
                        }
                    }
                }
                else
                {
                    GroupBy = gbt;
                }
            }
        }

        /// <summary>
        /// The numbers are what gets stored and parsed back through GetGroupbyType, so changing a
        /// value alters how saved sections are read.
        /// </summary>
        public enum GroupByType
        {
            NO_GROUPING = 0,
            OWNER = 1,
            PLANNED_FOR = 2,
            WI_TYPE = 3,
            CREATED_BY = 4,
            PRIORITY = 5,
            SEVERITY = 6,
            FOUND_IN = 7,
            STATE = 8,
            TAGS = 9
        }

        /// <summary>
        /// Accepts only integer text naming a defined member. For example "9" gives TAGS, while
        /// "12", "abc", null or empty all give NO_GROUPING.
        /// </summary>
        public static GroupByType GetGroupbyType(string groupbystr)
        {
            if (!string.IsNullOrEmpty(groupbystr))
            {
                int gbt;
                bool b = Int32.TryParse(groupbystr, out gbt);

                if (b && Enum.IsDefined(typeof(GroupByType), gbt))
                {
                    return (GroupByType)gbt;
                }
            }

            return GroupByType.NO_GROUPING;
        }

        /// <summary>
        /// True only when the current choice is TAGS.
        /// </summary>
        public bool IsGroupByTags()
        {
            return this.GroupBy == GroupByType.TAGS;
        }

    }
}
