using System.Collections.Generic;
using com.ibm.team.foundation.notificationframework.alerts;

namespace com.ibm.team.foundation.notificationframework.internalimpl {
    /// <summary>
    /// Holds the event categories, triggers and notifiers that the parts contribute, and hands
    /// each alert sent to the notifier of every trigger that lets it through. The alert notifier
    /// is there from the start.
    /// </summary>
    public class NotificationManager {
        private static readonly NotificationManager instance = new NotificationManager();

        private readonly Dictionary<string, EventCategory> fCategories = new Dictionary<string, EventCategory>();
        private readonly List<NotificationTrigger> fTriggers = new List<NotificationTrigger>();
        private readonly Dictionary<string, Notifier> fNotifiers = new Dictionary<string, Notifier>();

        private NotificationManager() {
            AddNotifier(new AlertNotifier());
        }

        public static NotificationManager Instance {
            get { return instance; }
        }

        /// <summary>
        /// A category whose Id is already known is merged into the known one.
        /// </summary>
        public void AddEventCategory(EventCategory category) {
            lock (fCategories) {
                EventCategory known;
                if (fCategories.TryGetValue(category.Id, out known)) {
                    known.merge(category);
                } else {
                    fCategories.Add(category.Id, category);
                }
            }
        }

        /// <summary>
        /// The category of the Id, or null.
        /// </summary>
        public EventCategory GetEventCategory(string id) {
            lock (fCategories) {
                EventCategory category;
                return id != null && fCategories.TryGetValue(id, out category) ? category : null;
            }
        }

        /// <summary>
        /// A trigger replaces the one of the same Id.
        /// </summary>
        public void AddTrigger(NotificationTrigger trigger) {
            lock (fTriggers) {
                fTriggers.RemoveAll(t => t.Id == trigger.Id);
                fTriggers.Add(trigger);
            }
        }

        /// <summary>
        /// The trigger of the Id, or null.
        /// </summary>
        public NotificationTrigger GetTrigger(string id) {
            lock (fTriggers) {
                return fTriggers.Find(t => t.Id == id);
            }
        }

        /// <summary>
        /// A notifier replaces the one of the same Id.
        /// </summary>
        public void AddNotifier(Notifier notifier) {
            lock (fNotifiers) {
                fNotifiers[notifier.Id] = notifier;
            }
        }

        /// <summary>
        /// Hands the alert to the notifier of each trigger that accepts it; a trigger whose
        /// notifier is unknown alerts no one.
        /// </summary>
        internal void Notify(string eventTypeId, NotificationInfo notification) {
            List<NotificationTrigger> accepting;
            lock (fTriggers) {
                accepting = fTriggers.FindAll(t => t.Accepts(eventTypeId, notification));
            }
            foreach (NotificationTrigger trigger in accepting) {
                Notifier notifier;
                lock (fNotifiers) {
                    fNotifiers.TryGetValue(trigger.NotifierId, out notifier);
                }
                if (notifier != null) {
                    notifier.notify(trigger.EventCategoryId, eventTypeId, trigger.Id, notification);
                }
            }
        }
    }
}
