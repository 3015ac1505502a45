/*
 * Models one popup alert that gathers notifications and tracks its display state. The constructor
 * seeds the list with its first event. AddEvent appends later events that are not duplicates,
 * refreshes VisibleSince, reopens a popup that was asked to close, lengthens the auto-close
 * timeout by severity and then tells registered listeners. RemoveEvent only drops the entry and
 * leaves timeout, state and listeners alone.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.foundation.notificationframework.alerts {
    public class InfoPop {

		private const int INFO_TIMEOUT = 5000;
		private const int WARNING_TIMEOUT = 8000;
		private const int ERROR_TIMEOUT = 30000;
		public const int INFOPOP_WIDTH = 200;
		
		//Constants for state
		internal const int STATE_REQUEST_OPEN = 0;
		internal const int STATE_DISPOSED = 3;
		internal const int STATE_OPEN = 1;
		internal const int STATE_REQUEST_DISPOSE = 2;

		public int AutoCloseTimeout { get; private set; }
        public int State { get; set; }
        public DateTime VisibleSince { get; set; }
        public bool MouseInPopup { get; set; }
        
		public NotificationInfo Event { get; private set; }
		
		public bool Sticky { get; private set; }
		public string TriggerId { get; set; }

		private List<IInfoPopChangeListener> eventChangeListeners = null;

		public Dispatcher Dispatcher {
			// Falls back to the calling thread's dispatcher when the first event carries none;
			// Event must not be null here.
			get { return Event.Dispatcher ?? Dispatcher.CurrentDispatcher; }
		}

		
		public bool HasEvents {
			get { return fEvents.Count > 0; }
		}
		
		private List<NotificationInfo> fEvents = new List<NotificationInfo>();

		public InfoPop(NotificationInfo info) {
			Event = info;
			fEvents.Add(Event);
			eventChangeListeners = new List<IInfoPopChangeListener>(1);
			UpdateAutoCloseTimeout(info);
		}

		/// <summary>
		/// The timeout only grows: Info then Warning goes from 5000 to 8000, while Warning then
		/// Info stays at 8000; Error always sets 30000.
		/// </summary>
		private void UpdateAutoCloseTimeout(NotificationInfo info) {
			if (info.Severity == Notification.Severity.Error) {
				AutoCloseTimeout = ERROR_TIMEOUT;
				return;
			}
			if (info.Severity == Notification.Severity.Warning) {
				if (AutoCloseTimeout < WARNING_TIMEOUT) {
					AutoCloseTimeout = WARNING_TIMEOUT;
				}
				return;
			}
			if (AutoCloseTimeout < INFO_TIMEOUT) {
				AutoCloseTimeout = INFO_TIMEOUT;
			}
		}

		internal void AddEvent(NotificationInfo info) {
			lock (fEvents) {
				// Duplicates, judged by IsSameTo, are ignored without changing state or notifying
				// listeners.
				foreach (NotificationInfo anEvent in fEvents) {
					if (anEvent.IsSameTo(info)) {
						return;
					}
				}
				fEvents.Add(info);
			}
			VisibleSince = DateTime.Now;
			if (State == STATE_REQUEST_DISPOSE) {
				State = STATE_OPEN;
			}
			UpdateAutoCloseTimeout(info);
			NotifyAddEventListeners();
		}

		internal void RemoveEvent(NotificationInfo info) {
			lock (fEvents) {
				fEvents.Remove(info);
			}
		}

		public List<NotificationInfo> GetEvents() {
			// Returns the live list rather than a copy, so callers see later additions and
			// removals.
			return fEvents;
		}

		public void RegisterEventChangeListener(IInfoPopChangeListener listener) {
			if (!eventChangeListeners.Contains(listener)) {
				eventChangeListeners.Add(listener);
			}
		}
		
		private void NotifyAddEventListeners() {
			foreach (IInfoPopChangeListener listener in eventChangeListeners) {
				listener.EventAdded();
			}
		}
    }
}
