/*
 * A mutable summary of a work item: its ids, summary text, type, state, resolution, owner and
 * project area. Equality and hash depend only on ItemId, so two summaries with the same ItemId
 * count as one in sets and dictionaries whatever their other values.
 */
using System;
using com.ibm.team.workitem.common.model;
using com.ibm.team.process.common;

namespace com.ibm.team.workitem.ui.explorer.attributes
{
    public class WorkItemSummary
    {
        public string ItemId { get; set; }

        public int Id { get; set; }

        public string Summary { get; set; }

        public WorkItemType Type { get; set; }

        public State State { get; set; }

        public Resolution Resolution { get; set; }

        public string OwnerItemId { get; set; }

        public ProjectAreaWorkingCopy ProjectArea { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;

            if (obj is WorkItemSummary)
            {
                WorkItemSummary ws = (WorkItemSummary)obj;
                // ItemId must be non-null on this instance. Because of the is test, an instance of
                // a subclass can also compare equal.
                return ItemId.Equals(ws.ItemId);
            }

            return false;
        }

        /// <summary>
        /// The hash comes from ItemId, so equal summaries hash alike in dictionaries and sets.
        /// </summary>
        public override int GetHashCode()
        {
            return ItemId == null ? 0 : ItemId.GetHashCode();
        }
    }
}
