/*
 * Builds the two show-as choices (bar chart and list) for one query section and tracks which one
 * is active. CreateMenu must run first: it creates both checkable items, tags each with its
 * ShowAsType, wires them to one click handler, checks the default and returns them as a flat list
 * for the section menu. A click clears both check marks, re-checks the clicked choice, and only
 * when the choice changes rewrites the section's preferences and asks its view to switch display.
 * GetShowAsType turns stored text back into a ShowAsType, falling back to bar chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.resources;
using System.Windows;
using com.ibm.team.workitem.ui.teamdashboard.view;
using com.ibm.team.foundation.ui.usercontrols.expander;
using com.ibm.team.foundation.ui.usercontrols;

namespace com.ibm.team.workitem.ui.teamdashboard
{
    public class QuerySectionShowAsMenuManager
    {
        private System.Windows.Controls.MenuItem showAsBarChart;
        private System.Windows.Controls.MenuItem showAsList;

        private List<System.Windows.Controls.MenuItem> menuItems;
        /// <summary>
        /// Section whose view is switched and whose preferences are rewritten on a change; while
        /// null, a click only updates ShowViewAs and the check marks.
        /// </summary>
        private DynamicContentExpanderItem parentQuerySection;

        public QuerySectionShowAsMenuManager()
        {
            parentQuerySection = null;
            ShowViewAs = ShowAsType.BAR_CHART;
            menuItems = new List<MenuItem>();
        }

        /// <summary>
        /// Unlike GroupBy in the group-by menu, the setter is public; setting it directly does not
        /// move any check mark.
        /// </summary>
        public ShowAsType ShowViewAs
        {
            get;
            set;
        }

        public List<Control> CreateMenu(DynamicContentExpanderItem querySection, ShowAsType defaultCheck)
        {
            this.ShowViewAs = defaultCheck;
            this.parentQuerySection = querySection;

            showAsBarChart = new MenuItem();
            showAsBarChart.Header = WorkItemUIResources.MyDashboardQueryView_Barchart;
            showAsBarChart.IsCheckable = true;
            showAsBarChart.IsChecked = false;
            showAsBarChart.Tag = ShowAsType.BAR_CHART;
            showAsBarChart.Click += new RoutedEventHandler(ShowAsMenuClick);
            menuItems.Add(showAsBarChart);

            showAsList = new MenuItem();
            showAsList.Header = WorkItemUIResources.MyDashboardQueryView_List;
            showAsList.IsCheckable = true;
            showAsList.IsChecked = false;
            showAsList.Tag = ShowAsType.LIST;
            showAsList.Click += new RoutedEventHandler(ShowAsMenuClick);
            menuItems.Add(showAsList);

            SetChekMenuItem(defaultCheck);

            // Returns a new list holding the items rather than the field itself, and the items are
            // not nested under a parent item.
            return new List<Control>(menuItems.ToArray());
        }

        /// <summary>
        /// Only sets a check mark, so callers clear the other item first; any unknown value checks
        /// bar chart.
        /// </summary>
        private void SetChekMenuItem(ShowAsType defaultCheck)
        {
            switch (defaultCheck)
            {
                case ShowAsType.BAR_CHART:
                    {
                        showAsBarChart.IsChecked = true;
                        break;
                    }
                case ShowAsType.LIST:
                    {
                        showAsList.IsChecked = true;
                        break;
                    }
                default:
                    {
                        showAsBarChart.IsChecked = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Clearing both items and re-checking the clicked choice keeps one item checked even when
        /// the already checked item is clicked and flips itself off.
        /// </summary>
        private void ShowAsMenuClick(object sender, RoutedEventArgs e)
        {
            // uncheck all the menu items
            foreach (MenuItem menuItem in menuItems)
            {
                menuItem.IsChecked = false;
            }

            if (sender is MenuItem)
            {
                // A sender whose Tag is not a ShowAsType counts as bar chart.
                ShowAsType showAsType = ((MenuItem)sender).Tag is ShowAsType ? (ShowAsType)((MenuItem)sender).Tag : ShowAsType.BAR_CHART;
                SetChekMenuItem(showAsType);

                if (showAsType != ShowViewAs)
                {
                    ShowViewAs = showAsType;
                    // Need refresh the query section
                    if (parentQuerySection != null)
                    {
                        if (parentQuerySection.Control is MultipleQuerySectionView)
                        {
                            MultipleQuerySectionView multipleView = parentQuerySection.Control as MultipleQuerySectionView;
                            // Only section properties are rewritten, including the show-as key,
                            // before the view switches display.
                            QuerySectionManager.UpdateSectionPreferences(parentQuerySection, multipleView, false, true);
                            multipleView.SwitchView();
                        }
                    }
                }
                else
                {
                    ShowViewAs = showAsType;
                }
            }            
        }

        public enum ShowAsType
        {
            BAR_CHART = 0,
            LIST = 1,
        }

        /// <summary>
        /// Accepts only integer text naming a defined member: "1" gives LIST, while "2", "abc",
        /// null or empty give BAR_CHART.
        /// </summary>
        public static ShowAsType GetShowAsType(string showAsStr)
        {
            if (!string.IsNullOrEmpty(showAsStr))
            {
                int val;
                bool b = Int32.TryParse(showAsStr, out val);

                if (b && Enum.IsDefined(typeof(ShowAsType), val))
                {
                    return (ShowAsType)val;
                }
            }

            return ShowAsType.BAR_CHART;
        }
    }
}
