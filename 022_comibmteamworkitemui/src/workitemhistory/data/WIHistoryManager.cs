using System;
using System.Collections.Generic;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;

namespace com.ibm.team.workitem.ui.workitemhistory.data
{
    /// <summary>
    /// Handles all workItem history management operation.
    /// This is singleton class cannot be extended.
    /// </summary>
    public class WIHistoryManager
    {
        /// <summary>
        /// This static lock guards only the lazy creation of the instance. lockhistory guards the
        /// list itself.
        /// </summary>
        private static object lockinstance = new object();
        private static WIHistoryManager instance;
        private List<WorkItemHistoryWrapper> historyItems;
        private readonly object lockhistory = new object();
        private WIHistoryPersistenceManager persistenceManager = new WIHistoryPersistenceManager();

        #region "Constructor"
        /// <summary>The work item selected in the history tree (null when none is).</summary>
        public WorkItemHistoryWrapper CurrentWorkItem { get; set; }

        /// <summary>
        /// The nodes of the history tree (work items of today, then the day folders) under the
        /// history root, built from the history entries.
        /// </summary>
        public List<com.ibm.team.foundation.ui.TreeItem> RefreshHistoryTree(com.ibm.team.foundation.ui.TreeItem rootItem)
        {
            return WIHistoryTreeUtil.RefreshHistoryTree(rootItem);
        }

        private WIHistoryManager()
        {
            historyItems = new List<WorkItemHistoryWrapper>();
            // The empty list built first is replaced at once by whatever the persistence store
            // returns.
            historyItems = persistenceManager.GetWorkItemHistory();
        }
        #endregion

        /// <summary>
        /// Cap on the number of entries kept. Once an insert exceeds it, the oldest entries at the
        /// tail are dropped from both memory and the store.
        /// </summary>
        private int MAX_ENTRY = 50;

        #region "Properties"
        /// <summary>
        /// This property provides the only way to access the WIHistoryManager - its a singleton class.
        /// </summary>
        /// <returns>WIHistoryManager</returns>
        public static WIHistoryManager DefaultInstance
        {
            get
            {
                lock (lockinstance)
                {
                    if (instance == null)
                    {
                        try
                        {
                            // If construction throws, the error is logged and null is returned.
                            // Creation is retried on the next access.
                            instance = new WIHistoryManager();
                        }
                        catch (Exception e)
                        {
                            RTCTrace.Msg(TraceLevel.Error, "WIHistoryManager: Default instance could not be created. - " + e);
                        }
                    }
                    return instance;
                }
            }
        }
        #endregion

        #region "Methods"

        /// <summary>
        /// Add a new recently viewed work item to the list.
        /// </summary>
        /// <param name="wiWrapper">The work item to add</param>
        public void AddHistoryEntry(WorkItemHistoryWrapper wiWrapper)
        {
            try
            {
                // This check runs outside the lock, so two concurrent adds of the same item can
                // both take the insert branch.
                bool IsExists = IsItemExists(historyItems, wiWrapper.WorkItemItemID);
                if (!IsExists)
                {
                    lock (lockhistory)
                    {
                        historyItems.Insert(0, wiWrapper);

                        //Remove entries more than Max limit
                        if (historyItems.Count > MAX_ENTRY)
                        {
                            int histlast = historyItems.Count - 1;
                            // Removal walks from the tail down to index MAX_ENTRY, so the indices
                            // still to be visited are unaffected. For example, 51 entries means
                            // index 50 is removed.
                            for (int count = histlast; count >= MAX_ENTRY; count--)
                            {
                                WorkItemHistoryWrapper tempItem = historyItems[count];
                                historyItems.RemoveAt(count);
                                persistenceManager.RemoveWorkItemHistoryEntry(tempItem);
                            }
                        }
                    }
                }
                else
                {
                    lock (lockhistory)
                    {
                        //update if exists
                        WorkItemHistoryWrapper foundItem = RemoveHistoryEntry(wiWrapper.ItemId, wiWrapper.RepositoryURL);
                        wiWrapper = WIHistoryTreeUtil.UpdateDisplayWrapperContents(foundItem, wiWrapper);
                        historyItems.Insert(0, wiWrapper);
                    }
                }
                //Add entry to the persistence store
                persistenceManager.StoreWorkItemHistoryEntry(wiWrapper);
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error While refreshing history entries :RefreshHistoryEntries " + e.Message);
            }
        }

        /// <summary>
        /// Gets existing list of workItem.
        /// </summary>
        /// <returns>List of WorkItemHistoryWrapper</returns>
        public List<WorkItemHistoryWrapper> GetHistoryEntries()
        {
            return GetHistoryEntries(false);
        }

        /// <summary>
        /// Gets existing list of workItem for given repoUrl.
        /// </summary>
        /// <returns>List of WorkItemHistoryWrapper</returns>
        public List<WorkItemHistoryWrapper> GetHistoryEntries(string repoUrl, bool isrefresh)
        {
            if (isrefresh)
            {
                try
                {
                    lock (lockhistory)
                    {
                        historyItems = persistenceManager.GetWorkItemHistory();
                    }
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(TraceLevel.Error, "GetHistoryEntries " + e.Message);
                }
            }

           // Entries with a null RepositoryURL are skipped, so they never match, even when repoUrl
           // is null.
           List<WorkItemHistoryWrapper> repoHistory = new List<WorkItemHistoryWrapper>();
            foreach (WorkItemHistoryWrapper historyitem in historyItems)
            {
                if (historyitem.RepositoryURL != null && historyitem.RepositoryURL.Equals(repoUrl))
                {
                    repoHistory.Add(historyitem);
                }
            }
            return repoHistory;
        }

        /// <summary>
        /// Refresh History Entries with local persistent data
        /// </summary>
        public void RefreshHistoryEntries()
        {
            List<WorkItemHistoryWrapper> freshList = new List<WorkItemHistoryWrapper>();
            try
            {
                lock (lockhistory)
                {
                    freshList = persistenceManager.GetWorkItemHistory();
                }

                for (int counter = 0; counter < freshList.Count; counter++)
                {
                    WorkItemHistoryWrapper newItem = freshList[counter];
                    // Old entries are matched by Id. When none matches, oldItem is null and is
                    // passed on as null.
                    WorkItemHistoryWrapper oldItem = historyItems.Find(wiHistory => wiHistory.Id == newItem.Id);
                    freshList[counter] = WIHistoryTreeUtil.UpdateHistoryWrapperContents(oldItem, newItem);
                }
                historyItems = freshList;
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error While refreshing history entries :RefreshHistoryEntries " + e.Message);
            }
        }


        /// <summary>
        /// Gets existing list of workItem.
        /// </summary>
        /// <returns>List of WorkItemHistoryWrapper</returns>
        public List<WorkItemHistoryWrapper> GetHistoryEntries(bool isrefresh)
        {
            if (isrefresh)
            {
                try
                {
                    lock (lockhistory)
                    {
                        historyItems = persistenceManager.GetWorkItemHistory();
                    }
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(TraceLevel.Error, "GetHistoryEntries " + e.Message);
                }
                // The live list is returned, not a copy, so callers see later changes and can
                // change it themselves.
                return historyItems;
            }
            return historyItems;
        }

        /// <summary>
        /// Removes all the entries from existing list for given repoURL.
        /// </summary>
        public List<WorkItemHistoryWrapper> RemoveHistoryEntry(string repoURL)
        {
            // Returns null for a null URL, but an empty list when nothing matches.
            if (repoURL == null)
            {
                return null;
            }

            List<WorkItemHistoryWrapper> removalList = new List<WorkItemHistoryWrapper>();
            try
            {

                int listSize;

                lock (lockhistory)
                {
                    listSize = historyItems.Count;
                    for (int counter = 0; counter < listSize; counter++)
                    {
                        WorkItemHistoryWrapper historyitem = historyItems[counter];

                        // A null RepositoryURL on any entry throws here. The exception is caught
                        // below, and nothing is persisted for that call.
                        if (historyitem.RepositoryURL.Equals(repoURL))
                        {
                            removalList.Add(historyitem);
                            historyItems.Remove(historyitem);
                            //Adjust the count by -1
                            counter = counter - 1;
                            listSize = listSize - 1;
                        }
                    }
                }
                // The persistence store is updated outside the lock, in one call for all removed
                // entries.
                persistenceManager.RemoveWorkItemHistoryEntry(removalList);

            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, "RemoveHistoryEntry " + e.Message);
            }
            return removalList;
        }

        /// <summary>
        /// Returns the mapping term and lits of items based on the Logged date to show on the
        /// Association explorer
        /// </summary>
        public Dictionary<int, List<WorkItemHistoryWrapper>> GetMapOnDays()
        {
            Dictionary<int, List<WorkItemHistoryWrapper>> entriesMap = new Dictionary<int, List<WorkItemHistoryWrapper>>();

            List<WorkItemHistoryWrapper> yesterdayList = new List<WorkItemHistoryWrapper>();
            List<WorkItemHistoryWrapper> day2sList = new List<WorkItemHistoryWrapper>();
            List<WorkItemHistoryWrapper> day3sList = new List<WorkItemHistoryWrapper>();
            List<WorkItemHistoryWrapper> day4sList = new List<WorkItemHistoryWrapper>();
            List<WorkItemHistoryWrapper> day5sList = new List<WorkItemHistoryWrapper>();
            List<WorkItemHistoryWrapper> moreThanDay5sList = new List<WorkItemHistoryWrapper>();
            
            foreach (WorkItemHistoryWrapper entryItem in historyItems)
            {
                // A timestamp that cannot be parsed throws out of this method. Nothing catches it
                // here.
                int resp = GetAccessedDaysNumber(entryItem.TimeStamp);
                // Keys 0 to 4 are exact day counts. Everything else, including negative counts
                // from future timestamps, lands in key 5.
                switch (resp)
                {
                    case 0:
                        yesterdayList.Add(entryItem);
                        break;
                    case 1:
                        day2sList.Add(entryItem);
                        break;
                    case 2:
                        day3sList.Add(entryItem);
                        break;
                    case 3:
                        day4sList.Add(entryItem);
                        break;
                    case 4:
                        day5sList.Add(entryItem);
                        break;
                    case 5:
                        moreThanDay5sList.Add(entryItem);
                        break;
                    default:
                        moreThanDay5sList.Add(entryItem);
                        break;
                }
            }
            //now map them based on key
            if (yesterdayList.Count > 0)
            {
                entriesMap.Add(0, yesterdayList);
            }
            if (day2sList.Count > 0)
            {
                entriesMap.Add(1, day2sList);
            }
            if (day3sList.Count > 0)
            {
                entriesMap.Add(2, day3sList);
            }
            if (day4sList.Count > 0)
            {
                entriesMap.Add(3, day4sList);
            }
            if (day5sList.Count > 0)
            {
                entriesMap.Add(4, day5sList);
            }
            if (moreThanDay5sList.Count > 0)
            {
                entriesMap.Add(5, moreThanDay5sList);
            }
            return entriesMap;
        }

        /// <summary>
        /// Returns true if Item exists in the list based on the workItem Id
        /// </summary>
        private static bool IsItemExists(List<WorkItemHistoryWrapper> list, string itemIdtoCheck)
        {
            // A null id never matches, so such an entry always takes the insert path.
            if (itemIdtoCheck == null) { return false; }
            if (list.Exists(delegate(WorkItemHistoryWrapper wrapper)
            {
                if (wrapper == null || wrapper.ItemId == null)
                    return false;
                else if (wrapper.ItemId.Equals(itemIdtoCheck))
                    return true;
                else
                    return false;
            }))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the numeric day number count between the timestamp given and 
        /// the current days.
        /// So anything before yesterday will be zero and anything in this year will be reported as
        /// difference between the days of the year, e.g. day 3 of 2010 has been accessed and current
        /// day is 6 of 2010 then difference is 3. So returned number is 3.
        /// If the previous year is in question then e.g. if timestamp is before yesterday but of the 
        /// previous year e.g. day 3 of 2009 and current day is 2 of 2010 then we do the following : 
        /// current day of the year + difference between the access time day of the year and total number 
        /// of days in the previous year. 
        /// So for 2010 we have 365 - 3 + 2(current date day of the year) = 364.
        /// This number will be the number of days between the time in the timestamp and the current date.
        /// </summary>
        private int GetAccessedDaysNumber(string dayStamp)
        {
            // The stamp must be a DateTime.ToBinary value written as a decimal Int64 string.
            DateTime tstamp = DateTime.FromBinary(Int64.Parse(dayStamp));
            int returnDifference = -1;
            DateTime temp = DateTime.UtcNow;
            // Only calendar days are compared, in UTC, so 23:59 yesterday and 00:01 today count as
            // 1.
            if (temp.Year == tstamp.Year)// we realy dont carea bout the hour stuff and only want to check day.
            {
                DateTime utcNow = DateTime.UtcNow;
                returnDifference = utcNow.DayOfYear - tstamp.DayOfYear;
            }
            else
            {
                /*this can be the next year so we need to take the number of days 
                 * that exist in the last year of the tStamp */
                returnDifference = DateTime.UtcNow.DayOfYear + ((DateTime.IsLeapYear(tstamp.Year) ? 366 : 365) - tstamp.DayOfYear);
            }
            return returnDifference;
        }


        /// <summary>
        /// Removes and return the historyEntries based on the itemid and repoURL given.
        /// </summary>
        private WorkItemHistoryWrapper RemoveHistoryEntry(String itemId, String repoURL)
        {
            // This private helper does no locking of its own. Its caller must hold lockhistory.
            if (itemId == null || repoURL == null)
            {
                return null;
            }

            WorkItemHistoryWrapper foundItem = null;
            int listSize = historyItems.Count;
            for (int counter = 0; counter < listSize; counter++)
            {
                WorkItemHistoryWrapper historyitem = historyItems[counter];

                // Both the repository URL and the item id must match. A null URL or item id on a
                // stored entry throws here.
                if (historyitem.RepositoryURL.Equals(repoURL) && historyitem.ItemId.Equals(itemId))
                {
                    foundItem = historyitem;
                    historyItems.Remove(historyitem);
                    //Adjust the count by -1
                    counter = counter - 1;
                    listSize = listSize - 1;
                }
            }
            return foundItem;
        }

        /// <summary>
        /// Upadtes the time stamp with latest time stamp
        /// </summary>
        internal void UpdateHistoryEntry(WorkItemHistoryWrapper wiWrapper)
        {
            int idx = -99;
            try
            {
                // Items are matched by Id, not by ItemId as in AddHistoryEntry. This method
                // neither locks nor reorders, so the entry keeps its position.
                idx = historyItems.FindIndex(wiHistory => wiHistory.Id == wiWrapper.Id);
                if (idx >= 0)
                {
                    historyItems[idx] = WIHistoryTreeUtil.UpdateDisplayWrapperContents(historyItems[idx], wiWrapper);
                    persistenceManager.StoreWorkItemHistoryEntry(historyItems[idx]);
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error While updateing history entry :UpdateHistoryEntry " + e.Message);
            }
        }

        #endregion

    }
}
