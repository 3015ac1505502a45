/*
 * Keeps the Current Work feature's on/off flag and the current work item entries in a user
 * preference file, loaded by either constructor through InitializePreferences. Loading pushes the
 * stored flag into WorkItemPreferences and subscribes to the core mediator, so later toggles are
 * written back through StoreCurrentWorkPreferenceEntry. Current items are stored as CURRENTITEM
 * entries keyed by item id, and StoreCurrentWorkItemEntry deletes any entry with the same
 * repository URI before adding, so at most one entry per repository is added this way. Every write
 * path saves the file right away.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using com.ibm.team.foundation.core.preferences;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.foundation.preference.args;
using com.ibm.team.foundation.preference.data;
using com.ibm.team.foundation.core.events;

namespace com.ibm.team.workitem.ui.workitemhistory.currentwork
{
    public class CurrentWorkPreferenceManager : AbstractPersistenceManager
    {
        private const String ENABLED = "enabled";

        private String fileName;
        /// <summary>
        /// File name used by the internal parameterless constructor.
        /// </summary>
        private String DEFAULT_WORKITEMHISTORY_PREFS = "activework.prefs"; 
        private static object lockinstance = new Object();

        private String REPOSITORYURI = "repositoryuri";
        private String DESCRIPTION   = "description";
        private String ITEMID = "itemid";
        private String TIMESTAMP = "time";
        private String WIID = "wiid";
        private String LOCATIONURI = "locationuri";
        private String PROJECTAREAID = "projectareaid";
        private String CURRENTITEM = "currentitem";
        UserPreferences currentWorkPreferences;

        // location of generalized entries for current work
        private String CURRENT_PREF_ENTRY = "activeworkpreference";

        internal CurrentWorkPreferenceManager()
        {
            this.fileName = DEFAULT_WORKITEMHISTORY_PREFS;
            InitializePreferences(fileName);
        }

        private void InitializePreferences(String fileName)
        {
            currentWorkPreferences = UserPreferences.GetCurrentPreferences(fileName);

            // The flag is copied once at load; later changes reach the file only through the event
            // handler below.
            WorkItemPreferences.Instance.EnableCurrentWork = IsCurrentWorkEnabled();

            // Every instance constructed adds its own handler to the shared mediator event, so two
            // instances would both write the flag on each change.
            CoreEventsMediator.DefaultInstance.CurrentWorkPreferenceChanged += new EventHandler<EventArgs>(DefaultInstance_CurrentWorkPreferenceChanged);
        }

        public CurrentWorkPreferenceManager(String fileName)
        {
            this.fileName = fileName;
            InitializePreferences(fileName);
        }

        private void DefaultInstance_CurrentWorkPreferenceChanged(object sender, EventArgs e)
        {
            // Event args of any other type are ignored, and the flag is not written.
            if (e is CurrentWorkPreferenceEventArgs)
            {
                CurrentWorkPreferenceEventArgs psArgs = (CurrentWorkPreferenceEventArgs)e;
                StoreCurrentWorkPreferenceEntry(psArgs.IsCurrentWorkEnabled == true);
            }
        }

        private void StoreCurrentWorkPreferenceEntry(bool enabled)
        {
            if (currentWorkPreferences != null)
            {
                // Uses the same key and id pair that IsCurrentWorkEnabled reads, so the flag lives
                // in one fixed entry.
                UserPreference pref = new UserPreference(CURRENT_PREF_ENTRY, "1");
                // Convert.ToString(bool) yields "True" or "False", which Boolean.TryParse reads
                // back without regard to case.
                pref.Put(ENABLED, Convert.ToString(enabled));
                currentWorkPreferences.UpdatePreference(pref);
                currentWorkPreferences.Save();
            }
        }
       
        /**
         * Finds if the Current Work feature is enabled. If unset, return true. 
         * 
         * @return true if current work is enabled, false otherwise
         */
        private Boolean IsCurrentWorkEnabled()
        {
            // With no store or no stored entry the feature counts as enabled, but an entry whose
            // value is null or unparseable yields false, because TryParse leaves result false:
            // "True" gives true, "yes" gives false.
            if (currentWorkPreferences != null)
            {
                UserPreference currentWorkPreference = currentWorkPreferences.GetPreferences(CURRENT_PREF_ENTRY, "1");

                if (currentWorkPreference != null)
                {
                    String isEnabled = currentWorkPreference.Get(ENABLED);

                    bool result = false;
                    Boolean.TryParse(isEnabled, out result);

                    return result;
                }
            }
            
            return true;
        }
        
        public override void Save()
        {
            currentWorkPreferences.Save();
        }

        internal List<WorkItemHistoryWrapper> GetCurrentWorkItems()
        {
            // Builds one wrapper per CURRENTITEM entry, in the order the store returns them; an
            // empty store gives an empty list.
            UserPreference[] cpreferences = currentWorkPreferences.GetPreferences(CURRENTITEM);
            List<WorkItemHistoryWrapper> entries = new List<WorkItemHistoryWrapper>();
            for (int i = 0; i < cpreferences.Length; i++)
            {
                String repositoryURI = cpreferences[i].Get(REPOSITORYURI);
                String itemID = cpreferences[i].Get(ITEMID);
                String description = cpreferences[i].Get(DESCRIPTION);
                String timestamp = cpreferences[i].Get(TIMESTAMP);
                String wiid = cpreferences[i].Get(WIID);
                String locationuri = cpreferences[i].Get(LOCATIONURI);
                String projectarea = cpreferences[i].Get(PROJECTAREAID);


                // -1 stands for a missing WIID; a stored value that is not an integer makes
                // int.Parse throw and aborts the whole load.
                int wiidint = -1;
                if (wiid != null) { wiidint = int.Parse(wiid); }

                // add into recent list
                WorkItemHistoryWrapper t = new WorkItemHistoryWrapper(repositoryURI, itemID, description, wiidint, locationuri, timestamp);
                // May be null, since StoreCurrentWorkItemEntry writes PROJECTAREAID only when the
                // wrapper has one.
                t.ProjectAreaItemId = projectarea;
                entries.Add(t);
            }
            return entries;
        }
        // note this stores the entry, if an entry for the same repository already exists it is replaced
        internal void StoreCurrentWorkItemEntry(WorkItemHistoryWrapper entry)
        {
            // preference entry exists already, remove and call new entry
            if (CurrentEntryExists(entry))
            {
                DeleteCurrentEntryinPreference(entry);
            }

            // The key is the item id, so uniqueness per repository comes from the delete above,
            // not from the key.
            UserPreference tmp = new UserPreference(CURRENTITEM, entry.ItemId);

            tmp.Put(DESCRIPTION, entry.Summary);
            tmp.Put(TIMESTAMP, entry.TimeStamp);
            tmp.Put(REPOSITORYURI, entry.RepositoryURL);
            tmp.Put(ITEMID, entry.ItemId);
            // Written as a decimal string so GetCurrentWorkItems can read it back with int.Parse.
            tmp.Put(WIID, entry.Id.ToString());
            if (entry.ProjectAreaItemId != null)
            {
                tmp.Put(PROJECTAREAID, entry.ProjectAreaItemId);
            }
            tmp.Put(LOCATIONURI, entry.WorkItemLocation);

            currentWorkPreferences.UpdatePreference(tmp);
            currentWorkPreferences.Save();
        }

        /// <summary>
        /// Matches on repository URI only, so a different work item in the same repository counts
        /// as existing and gets replaced.
        /// </summary>
        private bool CurrentEntryExists(WorkItemHistoryWrapper entry)
        {
            String url = entry.RepositoryURL;

            UserPreference existingCurrentItemPref = GetMatchingCurrentPreference(url);
            if (existingCurrentItemPref != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private UserPreference GetMatchingCurrentPreference(String entryRepositoryURI)
        {
            UserPreference[] cpreferences = currentWorkPreferences.GetPreferences(CURRENTITEM);
            for (int i = 0; i < cpreferences.Length; i++)
            {
                String urlstr = cpreferences[i].Get(REPOSITORYURI);
                // String.Equals(string) compares ordinally and case-sensitively, so URIs differing
                // only in case or a trailing slash do not match.
                if ((urlstr != null) && (urlstr.Equals(entryRepositoryURI)))
                {
                    return cpreferences[i];
                }
            }
            return null;
        }                

        // deletes entries from preferences store, used when switching edit entries
        internal void DeleteCurrentEntryinPreference(WorkItemHistoryWrapper entry)
        {
            // Removes every entry whose repository URI matches, not only the first, and saves even
            // when nothing was removed.
            UserPreference[] cpreferences = currentWorkPreferences.GetPreferences(CURRENTITEM);
            for (int i = 0; i < cpreferences.Length; i++)
            {
                String urlstr = cpreferences[i].Get(REPOSITORYURI);

                if ((urlstr != null) && (urlstr.Equals(entry.RepositoryURL)))
                {
                    currentWorkPreferences.RemovePreference(cpreferences[i]);
                }
            }

            currentWorkPreferences.Save();
        }
        
        // deletes entries from preferences store, used when switching edit entries
        internal void DeleteCurrentEntryinPreference(string repositoryUrl)
        {
            // Same removal as the wrapper overload, keyed directly by the repository URL string.
            UserPreference[] cpreferences = currentWorkPreferences.GetPreferences(CURRENTITEM);
            for (int i = 0; i < cpreferences.Length; i++)
            {
                String urlstr = cpreferences[i].Get(REPOSITORYURI);

                if ((urlstr != null) && (urlstr.Equals(repositoryUrl)))
                {
                    currentWorkPreferences.RemovePreference(cpreferences[i]);
                }
            }

            currentWorkPreferences.Save();
        }
    }
}
