/*
 * Converts the server's work item progress DTO into whole hours, item counts and integer
 * percentages, all computed once in the constructor and then read-only; the file also declares the
 * PlanType enum that PlanWrapper uses.
 */
using com.ibm.team.apt.rest.dto;
using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.plans.client.wrappers
{
    public class WorkItemProgressWrapper : Wrapper
    {
        public string ItemId
        {
            get; private set;
        }

        public long WorkHoursDone
        {
            get; private set;
        }

        public long TotalWorkHours
        {
            get; private set;
        }

        public int EstimatedCount
        {
            get;
            private set;
        }

        public int ItemsCompleted
        {
            get;
            private set;
        }

        public int TotalItems
        {
            get;
            private set;
        }

        public int ItemsCompletedPercentage
        {
            get;
            private set;
        }

        public int EstimatedPercentage
        {
            get;
            private set;
        }

        public WorkItemProgressWrapper(WorkItemProgressDTO progressDTO)
        {
            ItemId = progressDTO.ItemId;
            // Divides milliseconds by 3,600,000 per hour and truncates, so 5,400,000 gives 1. The
            // total truncates done and left separately, so 5,400,000 of each gives 2.
            WorkHoursDone = progressDTO.WorkHoursDone / 3600000;
            TotalWorkHours = (progressDTO.WorkHoursDone / 3600000) + (progressDTO.WorkHoursLeft / 3600000);
            EstimatedCount = progressDTO.EstimatedCount;
            ItemsCompleted = progressDTO.CloseCount;
            TotalItems = progressDTO.OpenCount + progressDTO.CloseCount;
            // Guards the division against zero items; for example, 3 closed and 5 open give 8
            // items and 300 / 8 = 37 percent.
            if (TotalItems > 0)
            {
                ItemsCompletedPercentage = ItemsCompleted * 100 / (TotalItems);
                EstimatedPercentage = EstimatedCount * 100 / TotalItems;
            }
            else
            {
                ItemsCompletedPercentage = 0;
                EstimatedPercentage = 0;
            }
        }

        /// <summary>
        /// Progress data keeps no repository address.
        /// </summary>
        public override string RepositoryURL { get { return null; } }
    }


    public enum PlanType
    {
        DEVELOPMENT_LINE, ITERATION, CURR_PLAN, RELEASE_PLAN, PRODUCT_BACKLOG, PLAN,

    }
}
