/*
 * Keeps one boolean user setting, whether commenting on a work item subscribes the user to it, in
 * a per-user preference file and mirrors it into the client environment's preference provider.
 * Construction loads the file, pushes the stored value into the provider and attaches a handler to
 * the core events mediator. Each later change event saves the new value to the file and then
 * updates the provider. Reads and writes catch every exception and only trace a warning.
 */
using System;
using System.Diagnostics;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.events;
using com.ibm.team.foundation.core.preferences;
using com.ibm.team.foundation.preference.args;

namespace com.ibm.team.workitem.ui.editors.utils
{
    public class WorkItemEditorPreferenceManager : AbstractPersistenceManager
    {
        private const string Default_Workitemhistory_Prefs = "workitem_editor.prefs";
        private const string Subscribe_Workitem_On_Comment = "subscribe_workitem_on_comment";
        private const string Enabled_Key = "enable";
        private const string Val_True = "true";
        private readonly string fileName;
        /// <summary>
        /// Checked for null by the read and write helpers, which then fall back to true and to
        /// doing nothing respectively.
        /// </summary>
        private UserPreferences workitemEditorPreferences;

        public WorkItemEditorPreferenceManager()
        {
            this.fileName = Default_Workitemhistory_Prefs;
            // Must run after fileName is set. It also subscribes this instance to the static
            // mediator, whose handler list then keeps a reference to it.
            this.InitializePreferences(fileName);
        }

        private void InitializePreferences(string prefFileName)
        {
            this.workitemEditorPreferences = UserPreferences.GetCurrentPreferences(prefFileName);
            ClientEnvironment.CurrentPreferenceProvider.AutoSubscribeOnComment = this.IsSubscribeOnCommentEnabled();
            CoreEventsMediator.DefaultInstance.SubscribeWorkItemPreferenceChanged += new EventHandler<EventArgs>(DefaultInstance_SubscribeWorkItemPreferenceChanged);
        }

        public override void Save()
        {
            this.workitemEditorPreferences.Save();
        }

        /// <summary>
        /// Yields true when the store is null or a read throws, and false when no entry is saved.
        /// Otherwise it is true only when the first entry's value is exactly the string true.
        /// </summary>
        private bool IsSubscribeOnCommentEnabled()
        {
            try
            {
                if(this.workitemEditorPreferences == null)
                {
                    return true;
                }

                // Any saved preferences, check the persistence store.
                UserPreference[] myPreferences = this.workitemEditorPreferences.GetPreferences(Subscribe_Workitem_On_Comment);

                if(myPreferences.Length == 0)
                {
                    return false;
                }

                return myPreferences[0].Get(Enabled_Key) == Val_True;
            }
            catch(Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Problems retreiving preference for Subscribe on work item comment  " + e);
            }

            return true;
        }

        private void SetStoredPreference_Subscribe_Workitem(bool value)
        {
            try
            {
                if(this.workitemEditorPreferences == null)
                {
                    return;
                }

                UserPreference[] myPreferences = this.workitemEditorPreferences.GetPreferences(Subscribe_Workitem_On_Comment);
                // Reuses the first stored entry when one exists, otherwise starts a new entry
                // under the same key.
                UserPreference myPref = (myPreferences.Length == 0) ? new UserPreference(Subscribe_Workitem_On_Comment) : myPreferences[0];
                // bool.ToString gives True or False; lowercasing stores true or false, which is
                // the exact form the reader compares against.
                myPref.Put(Enabled_Key, value.ToString().ToLowerInvariant());
                this.workitemEditorPreferences.UpdatePreference(myPref);
                // Saved right away, so the file holds the value without a separate Save call.
                this.workitemEditorPreferences.Save();
            }
            catch(Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Problems saving the preference store: " + e);
            }
        }

        private void DefaultInstance_SubscribeWorkItemPreferenceChanged(object sender, EventArgs e)
        {
            if(!(e is WorkItemEditorPreferenceEventArgs))
            {
                return;
            }

            WorkItemEditorPreferenceEventArgs args = (WorkItemEditorPreferenceEventArgs)e;
            // A null setting in the event arguments becomes false, both in the file and in the
            // provider; other argument types were already ignored above.
            this.SetStoredPreference_Subscribe_Workitem(args.IsSubscribeOnCommentEnabled ?? default(bool));
            ClientEnvironment.CurrentPreferenceProvider.AutoSubscribeOnComment = args.IsSubscribeOnCommentEnabled ?? default(bool);
        }
    }
}
