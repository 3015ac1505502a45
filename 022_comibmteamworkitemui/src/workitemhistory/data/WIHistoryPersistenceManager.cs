using com.ibm.team.foundation.common.util;
using com.ibm.team.foundation.core.preferences;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.ui.wrappers;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace com.ibm.team.workitem.ui.workitemhistory.data
{
    /// <summary>
    /// Saves the work item history as preference entries keyed by repository URL and item id, and
    /// merges with the copy on disk so entries written elsewhere are not lost.
    /// </summary>
    public class WIHistoryPersistenceManager : AbstractPersistenceManager
    {
        private string fileName;
        private UserPreferences workitemHistoryPreferences;
        /// <summary>
        /// Preference file name used when no file name is passed in.
        /// </summary>
        private string DEFAULT_WORKITEMHISTORY_PREFS = "workitem.prefs";
        private static object lockinstance = new object();
        private bool replacingHistory;
        private string HISTORYENTRY = "historyentry";
        private string REPOSITORYURI = "repositoryuri"; 
        private string DESCRIPTION = "description" ; 
        private string ITEMID = "itemid";
        private string TIMESTAMP = "time";
        private string WIID = "wiid";
        private string LOCATIONURI = "locationuri";
        private string PROJECTAREAID = "projectareaid";

        /// <summary>
        /// internal - since WIHistoryPreferencesManager access will occur only via the WIHistoryUtil class
        /// </summary>
        internal WIHistoryPersistenceManager()
        {
            fileName = DEFAULT_WORKITEMHISTORY_PREFS;
            InitializePreferences(fileName);
        }

        /// <summary>
        /// Initialize the preferences from the passed filename
        /// </summary>
        /// <param name="fileName"></param>
        private void InitializePreferences(string fileName)
        {
           workitemHistoryPreferences = UserPreferences.GetCurrentPreferences(fileName); 
        }

        /// <summary>
        /// A param constructor that takes a filename to be used to store history
        /// Overridden for testing purpose with a different filename
        /// </summary>
        /// <param name="fileName"></param>
        public WIHistoryPersistenceManager(String fileName)
        {
            this.fileName = fileName;
            InitializePreferences(fileName);
        }

        /// <summary>
        /// Store the work item history list
        /// Stores all the entries present in the history list
        /// </summary>
        /// <param name="historyList"></param>
        public void StoreWorkItemHistoryEntry(List<WorkItemHistoryWrapper> historyList)
        {
            //Clear the preferences before storing to ensure proper persistence
            //Delete the history that is either swapped-out in memory and/or has a different order

            workitemHistoryPreferences.ClearPreferences();

            replacingHistory = true;
            try
            {
                foreach (WorkItemHistoryWrapper entry in historyList)
                {
                    // Each per-entry store also merges and saves, so a list of n entries writes the
                    // file n + 1 times.
                    StoreWorkItemHistoryEntry(entry);   
                }
                MergeAndSave();
            }
            finally
            {
                replacingHistory = false;
            }
        }

        /// <summary>
        /// Remove history Entry from the preferences that matches the specified parameter
        /// </summary>
        /// <param name="historyList"></param>
        public void RemoveWorkItemHistoryEntry(List<WorkItemHistoryWrapper> historyList)
        {
            foreach (WorkItemHistoryWrapper entry in historyList)
            {
                DeleteHistoryEntryinPreference(entry);
            }
            Save();
        }

        /// <summary>
        /// Remove the specified history Entry from preferences
        /// </summary>
        /// <param name="historyEntry"></param>
        public void RemoveWorkItemHistoryEntry(WorkItemHistoryWrapper historyEntry)
        {
            DeleteHistoryEntryinPreference(historyEntry);
            Save();
        }


        /// <summary>
        /// Completely clears the preferences
        /// </summary>
        public void DeletePreferences()
        {
            // Removes the stored preferences entirely, unlike ClearPreferences, which empties the
            // entries in memory.
            workitemHistoryPreferences.DeletePreferences();
        }

        /// <summary>
        /// Retains only the well-known preferences
        /// Cleans other irrelevant preferences if any
        /// </summary>
        public void ClearPreferences()
        {
            workitemHistoryPreferences.ClearPreferences();
        }

        /// <summary>
        /// Save preferences to disk
        /// </summary>
        public override void Save()
        {
            workitemHistoryPreferences.Save();
        }

        private void MergeAndSave()
        {
            MergeAndSave(HISTORYENTRY);
        }

        /// <summary>
        /// Entries found only on disk are added, except while a whole history list is being stored.
        /// For entries in both copies, the later time stamp is kept.
        /// </summary>
        private void MergeAndSave(String prefType)
        {
            try
            {
                //Reload preferences from disk to resolve possible lost updates
                //This is a no-op when no preferences exist on disk.

                UserPreferences prefsFromDisk = UserPreferences.ReloadCurrentPreferences(fileName);
                UserPreference[] diskHistory = prefsFromDisk.GetPreferences(prefType);
                if (diskHistory != null && !replacingHistory)
                {
                    foreach (UserPreference diskEntry in diskHistory)
                    {
                        UserPreference memEntry = GetMatchingEntryFromPreferenceList(
                                                       diskEntry, prefType);
                        if (memEntry != null)
                        {
                            //UUID is the same. Use the more recently saved version
                            String memStamp = diskEntry.Get(TIMESTAMP);
                            String diskStastmp = memEntry.Get(TIMESTAMP);

                            // Ordinal strings are not compared here; this is a culture-sensitive
                            // string comparison. Time stamps of different lengths can sort out of
                            // order, for example "9" after "10".
                            if (diskStastmp.CompareTo(memStamp) < 0) // note comparing Strings, will fail when Date/Long
                            {
                                memEntry.Put(TIMESTAMP, memStamp);
                                workitemHistoryPreferences.UpdatePreference(memEntry);
                            }
                        }
                        else
                        {
                            //UUID is not know to memory copy. add it
                            workitemHistoryPreferences.AddPreference(diskEntry);
                        }
                    }
                }
                // Any failure is logged as a warning so that saving history never blocks shutdown.
                workitemHistoryPreferences.Save();

            }
            catch (Exception e)
            {
                // Don't let a a bad history or preferences problem prevent you from exiting
                RTCTrace.Msg(TraceLevel.Warning, "Exception saving work item history "+ e);
            }
        }

        /// <summary>
        /// Get the work item history entries from the preferences file
        /// The list gets populated from the file everytime this is called,irrespective of whether any changes were serialized to the file
        /// </summary>
        /// <returns></returns>
        internal List<WorkItemHistoryWrapper> GetWorkItemHistory()
        {
           
            // Re-initialize the preferences again. This would ensure that we get the
            // correct preferences since UserPreferences.GetCurrentPreferences may return a cached Preference 
            InitializePreferences(fileName);
           
            // A fresh list is built from the file on every call.
            UserPreference[] preferences = this.workitemHistoryPreferences.GetPreferences(HISTORYENTRY);
            List<WorkItemHistoryWrapper> historyList = new List<WorkItemHistoryWrapper>();

            for (int i = 0; i < preferences.Length; ++i)
            {
                string repoURI = preferences[i].Get(REPOSITORYURI);
                string itemId = preferences[i].Get(ITEMID);
                string summary = preferences[i].Get(DESCRIPTION);
                string time = preferences[i].Get(TIMESTAMP);
                string id = preferences[i].Get(WIID);
                string workitemlocationuri = preferences[i].Get(LOCATIONURI);
                string projectItemId = preferences[i].Get(PROJECTAREAID);
                // -1 marks an entry saved without a work item id. A non-numeric id makes int.Parse
                // throw.
                int workItemId = -1;

                if (id != null)
                {
                    workItemId = int.Parse(id);
                }
                
                WorkItemHistoryWrapper wiHistoryEntry = new WorkItemHistoryWrapper(repoURI, itemId, summary, workItemId, workitemlocationuri,time);
                wiHistoryEntry.ProjectAreaItemId = projectItemId;
                InsertHistoryEntryByTime(historyList, wiHistoryEntry);
            }
            return historyList;
        }

        /// <summary>
        /// Only the last element is checked. An entry newer than the tail goes just before it and
        /// anything else is appended, so the list is not fully sorted by time.
        /// </summary>
        private void InsertHistoryEntryByTime(List<WorkItemHistoryWrapper> historyList, WorkItemHistoryWrapper data)
        {
            int historyListSize = historyList.Count;

            if (historyListSize == 0)
            {
                historyList.Add(data);
                return;
            }

            if (String.Compare(historyList[historyListSize - 1].TimeStamp, data.TimeStamp) < 0)
            {
                // Example: with times [5, 3] and a new time 4, the result is [5, 4, 3]. With [3]
                // and a new 9, the result is [9, 3].
                historyList.Insert(historyListSize - 1, data);                
            }
            else
            {
                historyList.Add(data);
            }	         
        }

        /// <summary>
        /// Replaces any entry with the same repository and item id, so each work item is stored at
        /// most once, then merges and saves.
        /// </summary>
        internal void StoreWorkItemHistoryEntry(WorkItemHistoryWrapper entry)
        {
            //Delete the history entry if it is already there
            if (HistoryEntryExists(entry))
            {
                DeleteHistoryEntryinPreference(entry);
            }

            //Store UUID and Time as part of UserPreferences
            UserPreference preference = new UserPreference(HISTORYENTRY, entry.ItemId);
            preference.Put(DESCRIPTION, entry.Summary );
            preference.Put(TIMESTAMP, entry.TimeStamp );
            preference.Put(REPOSITORYURI, entry.RepositoryURL);
            preference.Put(ITEMID, entry.ItemId );
            preference.Put(WIID, entry.Id.ToString() );
            // The project area is written only when it is known. It reads back as null otherwise.
            if (entry.ProjectAreaItemId != null)
            {
                preference.Put(PROJECTAREAID, entry.ProjectAreaItemId); 
            }
          

            preference.Put(LOCATIONURI, entry.WorkItemLocation);
            
            workitemHistoryPreferences.UpdatePreference(preference);

            MergeAndSave();
            
        }

        /// <summary>
        /// Removes every entry matching both repository URL and item id. Entries with a null URL or
        /// id are never matched.
        /// </summary>
        private void DeleteHistoryEntryinPreference(WorkItemHistoryWrapper entry)
        {
            UserPreference[] preferences = workitemHistoryPreferences.GetPreferences(HISTORYENTRY);
            for (int i = 0; i < preferences.Length; i++)
            {
                string repoURI = preferences[i].Get(REPOSITORYURI);
                string itemId = preferences[i].Get(ITEMID);

                if(repoURI != null && itemId != null &&
                   repoURI.Equals(entry.RepositoryURL) &&
                   itemId.Equals(entry.ItemId) )
                {
                    workitemHistoryPreferences.RemovePreference(preferences[i]);
                }
            }
        }

        private bool HistoryEntryExists(WorkItemHistoryWrapper entry)
        {
            String entryURI = entry.RepositoryURL;
            String entryItemId = entry.ItemId;
           
            if (GetMatchingPreference(entryURI ,entryItemId) != null)
            {
                return true;
            }

            return false;
        }

        private UserPreference GetMatchingPreference(string entryRepositoryURI, string entryItemID)
        {
            return GetMatchingPreference(entryRepositoryURI, entryItemID, HISTORYENTRY);
        }

        private UserPreference GetMatchingPreference(string entryRepositoryURI, string entryItemID, String prefType)
        {
            UserPreference[] preferences = workitemHistoryPreferences.GetPreferences(prefType);

            for (int i = 0; i < preferences.Length; i++)
            {
               string repoURI = preferences[i].Get(REPOSITORYURI);
               string itemId = preferences[i].Get(ITEMID);

                if(repoURI != null && itemId != null &&
                    repoURI.Equals(entryRepositoryURI) &&
                    itemId.Equals(entryItemID) )
                {
                    return preferences[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Finds, by repository and item id, the in-memory entry that matches a disk entry. Only
        /// history entries are merged; other types always return null.
        /// </summary>
        private UserPreference GetMatchingEntryFromPreferenceList(UserPreference entry, String prefType)
        {
            // We only want to merged from preferences loaded from disk. Don't change anything to the memory copy
            if (prefType != null && prefType.Equals(HISTORYENTRY))
            {
                string repoURI = entry.Get(REPOSITORYURI);
                string itemId = entry.Get(ITEMID);
                return GetMatchingPreference(repoURI, itemId, HISTORYENTRY);
            }

            return null;
        }
    }
}
