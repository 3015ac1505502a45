/*
 * Event data carrying two values fixed at construction, a scheduled-updates flag and a description
 * string, exposed through read-only properties with no validation, so the description may be null.
 */
using System;

namespace com.ibm.team.filesystem.ui
{
    public class CaptionUpdateArgs : EventArgs
    {
        private bool scheduledUpdates;
        private string description;

        public CaptionUpdateArgs(bool scheduledUpdates, string description)
        {
            this.scheduledUpdates = scheduledUpdates;
            this.description = description;
        }

        public bool ScheduledUpdates
        {
            get
            {
                return this.scheduledUpdates;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
        }
    }
}
