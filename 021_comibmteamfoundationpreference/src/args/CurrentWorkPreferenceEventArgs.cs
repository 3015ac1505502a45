/*
 * Event data carrying the optional new current-work enabled state.
 */
using System;

namespace com.ibm.team.foundation.preference.args
{
    public class CurrentWorkPreferenceEventArgs : EventArgs
   {
        public bool? IsCurrentWorkEnabled { get; set; }
   }
}
