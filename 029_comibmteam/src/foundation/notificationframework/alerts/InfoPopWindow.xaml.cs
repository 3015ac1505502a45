/*
 * Shows one pop-up's alerts in a window at the bottom right of the work area, stacked above the
 * notifier's earlier pop-ups. The window is built on the pop-up's dispatcher and registers for
 * added alerts, which it re-lists on its own thread. A 250 ms timer lets AlertNotifier.UpdateState
 * move the pop-up's state and fades the window while disposal is requested. Closing the window
 * hands the pop-up back to AlertNotifier.Disposed, which drops it and opens the next waiting one.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using com.ibm.team.foundation.notificationframework.internalimpl;

namespace com.ibm.team.foundation.notificationframework.alerts {
    /// <summary>
    /// The pop-up of an InfoPop, at the bottom right of the screen: it lists the pop-up's alerts,
    /// opens the item of the alert clicked, and fades out when the pop-up asks to be disposed.
    /// </summary>
    public partial class InfoPopWindow : Window, IInfoPopChangeListener {
        private readonly AlertNotifier fNotifier;
        private readonly InfoPop fInfoPop;
        private readonly DispatcherTimer fTimer;

        /// <summary>
        /// Opens the window of the pop-up on the pop-up's dispatcher.
        /// </summary>
        internal static void Show(AlertNotifier notifier, InfoPop infoPop) {
            infoPop.Dispatcher.BeginInvoke(new Action(() => new InfoPopWindow(notifier, infoPop).Show()));
        }

        private InfoPopWindow(AlertNotifier notifier, InfoPop infoPop) {
            InitializeComponent();
            fNotifier = notifier;
            fInfoPop = infoPop;
            Width = InfoPop.INFOPOP_WIDTH;
            // The header names the category of the pop-up's trigger, else the trigger.
            NotificationTrigger trigger = NotificationManager.Instance.GetTrigger(infoPop.TriggerId);
            EventCategory category = trigger == null ? null : NotificationManager.Instance.GetEventCategory(trigger.EventCategoryId);
            header.Text = category != null ? category.Name : trigger != null ? trigger.Name : null;
            infoPop.RegisterEventChangeListener(this);
            ShowEvents();
            Loaded += delegate {
                Rect area = SystemParameters.WorkArea;
                // IndexOf gives -1 when the pop-up is gone from the list, so Max clamps it to the
                // lowest slot.
                int slot = Math.Max(0, Array.IndexOf(fNotifier.GetInfoPops(), fInfoPop));
                Left = area.Right - ActualWidth - 4;
                // Each slot sits one window height plus 4 higher: slot 1 with ActualHeight 100
                // gives Top = Bottom - 208.
                Top = area.Bottom - (ActualHeight + 4) * (slot + 1);
            };
            fTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(250), DispatcherPriority.Normal, OnTick, Dispatcher);
        }

        public void EventAdded() {
            // Alerts can arrive from another thread, so the list is refreshed through this
            // window's dispatcher.
            Dispatcher.BeginInvoke(new Action(ShowEvents));
        }

        private void ShowEvents() {
            lock (fInfoPop.GetEvents()) {
                // Copying to an array under the lock keeps the bound list from changing while
                // alerts are added or removed.
                events.ItemsSource = fInfoPop.GetEvents().ToArray();
            }
        }

        private void OnTick(object sender, EventArgs e) {
            AlertNotifier.UpdateState(fInfoPop, DateTime.Now);
            if (fInfoPop.State == InfoPop.STATE_REQUEST_DISPOSE) {
                // From full opacity this takes about ten ticks, some 2.5 seconds, before the
                // window closes.
                Opacity -= 0.1;
                if (Opacity <= 0.05) {
                    Close();
                }
            } else {
                // Restores full opacity when the mouse comes back during a fade and UpdateState
                // reopens the pop-up.
                Opacity = 1;
            }
        }

        private void OnOpen(object sender, RoutedEventArgs e) {
            AlertNotifier.Open(fInfoPop, (NotificationInfo) ((FrameworkContentElement) sender).DataContext);
            ShowEvents();
        }

        private void OnClose(object sender, RoutedEventArgs e) {
            Close();
        }

        private void OnMouseEnter(object sender, MouseEventArgs e) {
            fInfoPop.MouseInPopup = true;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e) {
            fInfoPop.MouseInPopup = false;
            // The auto-close timeout counts again from when the mouse leaves.
            fInfoPop.VisibleSince = DateTime.Now;
        }

        protected override void OnClosed(EventArgs e) {
            fTimer.Stop();
            fNotifier.Disposed(fInfoPop);
            base.OnClosed(e);
        }
    }
}
