/*
 * Holds per-item synchronization flags for sandbox entries, plus an event-argument type that
 * carries a status-only flag. Setting Conflict to true forces Unresolved on and clears Incoming
 * and Outgoing. The remaining flags are plain fields with no coupling between them.
 */
using System;

namespace com.ibm.team.filesystem.ui.sandboxexplorer
{
    public class SandboxCacheEventArgs : EventArgs
    {
        public Boolean statusOnly = false;
        public SandboxCacheEventArgs(bool status)
        {
            statusOnly = status;
        }
    }
    public class SandboxItemSyncInfo
    {
        private bool unresolved = false;
        public bool Unresolved { 
            get { return unresolved; } 
            // When an item becomes unresolved while it already conflicts, Incoming and Outgoing
            // are cleared again, matching the state the Conflict setter produces.
            set {
                unresolved = value;
                if (unresolved && Conflict)
                {
                    Incoming = false;
                    Outgoing = false;
                }
            }
        }
        private bool conflict = false;
        public bool Conflict { 
            get { return conflict; } 
            set {
                conflict = value;
                if (conflict)
                {
                    Incoming = false;
                    Outgoing = false;
                    // This goes through the Unresolved setter, which clears Incoming and Outgoing
                    // a second time. Assigning false to Conflict leaves every other flag
                    // untouched.
                    Unresolved = true;
                }
            }
        }
        public bool Outgoing = false;
        public bool Incoming = false;
        public bool Ignored = false;
        public bool Locked = false;
        public bool Shared = false;
        public bool Solution = false;
        public bool PotentialConflict = false;
        public bool Added = false;
        public bool Deleted = false;
        public bool Moved = false;

        /// <summary>
        /// Compares only Conflict, Incoming, Outgoing and Unresolved, so two items that differ just
        /// in Added, Locked or any other flag still match.
        /// </summary>
        public static bool Match(SandboxItemSyncInfo element, SandboxItemSyncInfo other)
        {
            return ((element.Conflict == other.Conflict) && (element.Incoming == other.Incoming)
                && (element.Outgoing == other.Outgoing) && (element.Unresolved == other.Unresolved));
        }
    }
}
