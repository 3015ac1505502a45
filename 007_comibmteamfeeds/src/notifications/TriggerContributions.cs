/*
 * Registers two default notification triggers for incoming news with the NotificationManager
 * singleton.
 */
using com.ibm.team.feeds.resources;
using com.ibm.team.foundation.notificationframework;
using com.ibm.team.foundation.notificationframework.internalimpl;

namespace com.ibm.team.feeds.notifications
{
    class TriggerContributions
    {
        public static void ContributeNewsitemTriggers()
        {
            // Only the first identifier differs between the two triggers; the other three strings
            // are the same in both. Apart from the name, the two triggers get the same settings.
            NotificationTrigger trigger = new NotificationTrigger(
                    "com.ibm.team.feed.core.NewsTrigger",
                    "com.ibm.team.feed.core.NewsEvents", 
                    "com.ibm.team.feed.core.IncomingNews",
                    "com.ibm.team.jface.AlertNotifier")
            {
                Name = FeedsResources.TriggerName_EventAlert,
                MinPriority = 4,
                Enabled = true,
                ShowInfo = true,
                ShowWarning = true,
                ShowError = true,
                Contributed = true //required for defaults
            };

            NotificationManager.Instance.AddTrigger(trigger);  

            // A second trigger on the same news events, distinguished by its own identifier and
            // its highlight name.
            NotificationTrigger trigger2 = new NotificationTrigger(    
                "com.ibm.team.feed.core.HighPrioLabelTrigger",
                "com.ibm.team.feed.core.NewsEvents",
                "com.ibm.team.feed.core.IncomingNews",
                "com.ibm.team.jface.AlertNotifier")
            {
                Name = FeedsResources.TriggerName_HighlightItem,
                MinPriority = 4,
                Enabled = true,
                ShowInfo = true,
                ShowWarning = true,
                ShowError = true,
                Contributed = true //required for defaults
            };

            NotificationManager.Instance.AddTrigger(trigger2);    
            
        }

    }
}
