using System;
using System.Collections.Generic;

namespace com.ibm.team.foundation.notificationframework.alerts {
    /// <summary>
    /// Shows alerts in pop-ups. The alerts of one trigger gather in one pop-up as long as it is
    /// not disposed; at most MAX_OPEN pop-ups show at once, the others wait in turn.
    /// </summary>
    public class AlertNotifier : Notifier {
        public const string ID = "com.ibm.team.jface.AlertNotifier";
        public const int MAX_OPEN = 3;

        private readonly List<InfoPop> fInfoPops = new List<InfoPop>();
        private Action<InfoPop> fShow;

        public AlertNotifier() : this(null) {
            fShow = infoPop => InfoPopWindow.Show(this, infoPop);
        }

        /// <param name="show">shows a pop-up that is due to open</param>
        public AlertNotifier(Action<InfoPop> show) {
            Id = ID;
            Name = "Alert";
            fShow = show;
        }

        public override void notify(string eventCategoryId, string eventTypeId, string triggerId, NotificationInfo notification) {
            InfoPop infoPop;
            lock (fInfoPops) {
                infoPop = fInfoPops.Find(p => p.TriggerId == triggerId && p.State != InfoPop.STATE_DISPOSED);
                if (infoPop == null) {
                    fInfoPops.Add(new InfoPop(notification) { TriggerId = triggerId, State = InfoPop.STATE_REQUEST_OPEN });
                }
            }
            if (infoPop != null) {
                infoPop.AddEvent(notification);
            }
            OpenNext();
        }

        /// <summary>
        /// The pop-ups not yet disposed, the oldest first.
        /// </summary>
        public InfoPop[] GetInfoPops() {
            lock (fInfoPops) {
                return fInfoPops.ToArray();
            }
        }

        /// <summary>
        /// Moves a pop-up on: an open one asks to be disposed once its timeout has run out while
        /// the mouse is away; one that asks to be disposed stays open while the mouse is on it.
        /// </summary>
        public static void UpdateState(InfoPop infoPop, DateTime now) {
            if (infoPop.State == InfoPop.STATE_OPEN && !infoPop.Sticky && !infoPop.MouseInPopup
                && (now - infoPop.VisibleSince).TotalMilliseconds >= infoPop.AutoCloseTimeout) {
                infoPop.State = InfoPop.STATE_REQUEST_DISPOSE;
            } else if (infoPop.State == InfoPop.STATE_REQUEST_DISPOSE && infoPop.MouseInPopup) {
                infoPop.State = InfoPop.STATE_OPEN;
                infoPop.VisibleSince = now;
            }
        }

        /// <summary>
        /// Opens the item of the alert and takes the alert out of its pop-up; a pop-up left
        /// without alerts asks to be disposed.
        /// </summary>
        public static void Open(InfoPop infoPop, NotificationInfo notification) {
            if (notification.OpenNotificationEventHandler != null) {
                notification.OpenNotificationEventHandler.OpenNotification(notification.Detail);
            }
            infoPop.RemoveEvent(notification);
            if (!infoPop.HasEvents) {
                infoPop.State = InfoPop.STATE_REQUEST_DISPOSE;
            }
        }

        /// <summary>
        /// Called when the pop-up has closed: it is dropped and the next waiting one opens.
        /// </summary>
        public void Disposed(InfoPop infoPop) {
            infoPop.State = InfoPop.STATE_DISPOSED;
            lock (fInfoPops) {
                fInfoPops.Remove(infoPop);
            }
            OpenNext();
        }

        private void OpenNext() {
            InfoPop next;
            lock (fInfoPops) {
                int open = fInfoPops.FindAll(p => p.State == InfoPop.STATE_OPEN || p.State == InfoPop.STATE_REQUEST_DISPOSE).Count;
                next = open < MAX_OPEN ? fInfoPops.Find(p => p.State == InfoPop.STATE_REQUEST_OPEN) : null;
                if (next != null) {
                    next.State = InfoPop.STATE_OPEN;
                    next.VisibleSince = DateTime.Now;
                }
            }
            if (next != null) {
                fShow(next);
            }
        }
    }
}
