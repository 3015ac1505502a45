/*
 * Event data carrying the optional new notification enabled state.
 */
using System;

namespace com.ibm.team.foundation.preference.args {
    public class EnableNotificationEventArgs : EventArgs {
        public bool? IsNotificationEnabled { get; set; }
   }
}
