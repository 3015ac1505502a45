using com.ibm.team.workitem.ui.resources;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.wrappers;

namespace com.ibm.team.workitem.ui.explorer.quicksearch
{
    /// <summary>
    /// Indicates what state options (Open or All) to search by when performing a Quick Search for work items.
    /// When Open, items that are of a resolved state will not be included in the search results.
    /// When All, then both resolved and unresolved items will be included in the search results.
    /// </summary>
    public class QueryFilter
    {
        private readonly bool includeResolved;
        private readonly String name;

        /// <summary>
        /// true gives the All label and false gives the Open label. The label is fixed at
        /// construction.
        /// </summary>
        public QueryFilter(bool includeResolved)
        {
            this.includeResolved = includeResolved;
            // set the name to be shown in the UI
            name = includeResolved ? WorkItemUIResources.QuickSearch_FILTER_ALL : WorkItemUIResources.QuickSearch_FILTER_ALL_OPEN;
        }

        public String Name
        {
            get
            {
                return name;
            }
        }

        public bool IncludeResolved
        {
            get
            {
                return includeResolved;
            }
        }
    }

    /// <summary>
    /// Class used to generate the menu for the state options (Select All or Select Open)
    /// </summary>
    public class QueryFilterSelectionMenu
    {
        private WorkItemMenuWrapper menuItemSelected;
        private QueryFilter currentState;

        /// <summary>
        /// Builds a new All/Open pair on each call and selects Open. GetState returns null until
        /// this has been called, and the Open filter until the user picks All.
        /// </summary>
        public ObservableCollection<WorkItemMenuWrapper> GetWorkItemMenuWrappers()
        {
            ObservableCollection<WorkItemMenuWrapper> queryItems = new ObservableCollection<WorkItemMenuWrapper>();
            QueryFilter allfilter = new QueryFilter(true);
            // All starts with the unselected icon. SetState below gives Open the selected icon.
            WorkItemMenuWrapper allItem = new WorkItemMenuWrapper(allfilter, allfilter.Name, GetIcon(false),new RoutedEventHandler(Menu_Click));
            queryItems.Add(allItem);
            QueryFilter openfilter = new QueryFilter(false);
            WorkItemMenuWrapper openItem = new WorkItemMenuWrapper(openfilter, openfilter.Name, GetIcon(true), new RoutedEventHandler(Menu_Click));
            queryItems.Add(openItem);

            SetState(openItem);

            return queryItems;
        }

        /// <summary>
        /// Get the current state selected
        /// </summary>
        /// <returns></returns>
        public QueryFilter GetState()
        {
            return currentState;
        }

        private static Image GetIcon(bool selected)
        {
            String imageId = selected ? "search-workItemIcon-sel.gif" : "search-workItemIcon.gif";
            return WorkItemImagePool.GetImage(imageId, "QuickSearch/");
        }

        private void Menu_Click(object sender, RoutedEventArgs e)
        {
            // Expects the click to come from a MenuItem whose Header is the wrapper. Any other
            // header is ignored.
            MenuItem menuItem = (MenuItem)e.OriginalSource;
            if (menuItem.Header is WorkItemMenuWrapper)
            {
                WorkItemMenuWrapper wrapper = (WorkItemMenuWrapper)menuItem.Header;
                SetState(wrapper);
            }
        }

        /// <summary>
        /// Clicking the entry that is already selected changes no icons but still sets currentState
        /// again.
        /// </summary>
        private void SetState(WorkItemMenuWrapper wrapper)
        {
            // change the icons to reflect the new selection
            if (menuItemSelected != null)
            {
                if (menuItemSelected != wrapper)
                {
                    menuItemSelected.Icon = GetIcon(false);
                    wrapper.Icon = GetIcon(true);
                    menuItemSelected = wrapper;
                }
            }
            else
            {
                wrapper.Icon = GetIcon(true);
                menuItemSelected = wrapper;
            }

            // Only a QueryFilter payload changes currentState. Any other payload changes the icons
            // but keeps the previous filter.
            if (wrapper.DescribingObject is QueryFilter)
            {
                currentState = (QueryFilter)wrapper.DescribingObject;
            }
        }
    }
}
