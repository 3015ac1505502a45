/*
 * Sorts ItemViewerFilter objects into three lists by their Group value and keeps a set of category
 * names. Scope-group filters go to the scope list, display-group filters to the inclusion list,
 * and hide- or search-group filters to the exclusion list; AddFilter drops filters of any other
 * group without storing them. Changes to the lists happen under one lock and changes to the
 * category set under another. GetFilterById and the properties read the lists without taking
 * either lock.
 */
using com.ibm.team.foundation.ui.filters;
using System.Collections.Generic;
using System;
using com.ibm.team.feeds.model;

namespace com.ibm.team.feeds
{
    public class FeedsFilterRegistry
    {
      /// <summary>
      /// Single shared registry; the constructor is private.
      /// </summary>
      public static readonly FeedsFilterRegistry INSTANCE = new FeedsFilterRegistry();

      private List<ItemViewerFilter> inclusionFilters;
      private List<ItemViewerFilter> exclusionFilters;
      private List<ItemViewerFilter> scopeFilters;
      private HashSet<string> knownCategories;
      private object lockregistry = new object();
      private object lockcategories = new object();

      private FeedsFilterRegistry()
      {
        inclusionFilters = new List<ItemViewerFilter>();
        exclusionFilters = new List<ItemViewerFilter>();
        scopeFilters = new List<ItemViewerFilter>();
        knownCategories = new HashSet<string>();
      }

      public void AddFilter(ItemViewerFilter filter)
      {
        // The duplicate check runs before the lock is taken.
        if (filter != null && !ExistsFilter(filter))
        {
          lock (lockregistry)
          {
            if (filter.Group == ItemViewerFilter.GROUP_SCOPE)
            {
              scopeFilters.Add(filter);
            }
            else if (filter.Group == ItemViewerFilter.GROUP_DISPLAY)
            {
              inclusionFilters.Add(filter);
            }
            else if (filter.Group == ItemViewerFilter.GROUP_HIDE || filter.Group == ItemViewerFilter.GROUP_SEARCH)
            {
              // A filter whose Group matches none of the four constants is not stored anywhere.
              exclusionFilters.Add(filter);
            }
          }
        }
      }

      public bool RemoveFilter(ItemViewerFilter filter)
      {
        if (filter != null)
        {
          lock (lockregistry)
          {
            if (filter.Group == ItemViewerFilter.GROUP_SCOPE)
            {
              return scopeFilters.Remove(filter);
            }
            else if (filter.Group == ItemViewerFilter.GROUP_DISPLAY)
            {
              return inclusionFilters.Remove(filter);
            }
            // Any group other than scope or display is removed from the exclusion list, including
            // groups AddFilter never stores; for those, Remove simply returns false.
            return exclusionFilters.Remove(filter);
          }
        }
        return false;
      }

      internal void AddToKnownCategories(String category)
      {
        lock (lockcategories)
        {
          // Set membership already drops duplicates, so a category added twice is kept once.
          if (!knownCategories.Contains(category))
          {
            knownCategories.Add(category);
          }
        }
      }

      /// <summary>
      /// Returns the live list, not a copy, so callers see later additions and removals.
      /// </summary>
      public List<ItemViewerFilter> InclusionFilters
      {
        get { return inclusionFilters; }
      }

      public List<ItemViewerFilter> ExclusionFilters
      {
        get { return exclusionFilters; }
      }

      public List<ItemViewerFilter> ScopeFilters
      {
        get { return scopeFilters; }
      }

      public HashSet<string> KnownCategories
      {
        get
        {
            return knownCategories;
        }
      }

      public ItemViewerFilter GetFilterById(String id, int filterType)
      {
        List<ItemViewerFilter> filters = null;

        // filterType picks the list the same way AddFilter sorts by Group; an unknown type leaves
        // filters null and the method returns null.
        if (filterType == ItemViewerFilter.GROUP_SCOPE)
        {
          filters = scopeFilters;
        }
        else if (filterType == ItemViewerFilter.GROUP_DISPLAY)
        {
          filters = inclusionFilters;
        }
        else if (filterType == ItemViewerFilter.GROUP_HIDE || filterType == ItemViewerFilter.GROUP_SEARCH)
        {
          filters = exclusionFilters;
        }

        if (filters != null)
        {
          foreach (ItemViewerFilter filter in filters)
          {
            // Exact, case-sensitive match on Id; the first filter in the list with that id is
            // returned.
            if (filter.Id.Equals(id))
            {
              return filter;
            }
          }
        }

        return null;
      }

      private bool ExistsFilter(ItemViewerFilter filter)
      {
        if (filter == null)
        {
          return false;
        }

        // The list is chosen by IsExclusionFilter rather than by Group, so a scope filter is
        // looked up in the inclusion or exclusion list, not in the scope list.
        if (filter.IsExclusionFilter)
        {
          if (exclusionFilters.IndexOf(filter) > -1)
          {
            return true;
          }
        }
        else
        {
          if (inclusionFilters.IndexOf(filter) > -1)
          {
            return true;
          }
        }

        return false;
      }

    }
}
