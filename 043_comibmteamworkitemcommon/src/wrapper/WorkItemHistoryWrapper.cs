/*
 * Carries one work item as a history entry: its summary, numeric id, web location and a timestamp,
 * on top of the repository URL, item id and id passed to the base class. Instances are the sender
 * passed through the event mediator's Raise methods. The location is either given as text or built
 * from the id and a team repository. The timestamp is either given or taken as the current UTC
 * time.
 */
using System;

using com.ibm.team.workitem.web.location;
using com.ibm.team.workitem.ui.utils;

using com.ibm.team.repository.common;

namespace com.ibm.team.workitem.common.wrapper
{
    public class WorkItemHistoryWrapper : WorkItemWrapper
    {
        private string summary;
        private string timeStamp;
        private string read;
        private int workItemId;
        private string workItemLocation;
        #region Constructors

        /// <summary>
        /// Forwards to the constructor that takes a location and timestamp, supplying the current
        /// UTC time as DateTime.ToBinary text; the target lists id before location, so the
        /// arguments are reordered here.
        /// </summary>
        public WorkItemHistoryWrapper(String repositoryURL, String itemId, string summary,string location,int id)
            : this(repositoryURL, itemId,summary, id, location, DateTime.UtcNow.ToBinary().ToString())
            {

            }

        public WorkItemHistoryWrapper(String repositoryURL, String itemId, string summary, int id,ITeamRepository repository)
            : base(repositoryURL, itemId, id)
        {
            this.summary = summary;
            this.workItemId = id;
            // The view URL is built from the id's decimal text and the repository, and only its
            // string form is kept, so the location is fixed at construction.
            ResourceLocation location = WorkItemWebUrl.GetViewWorkItemWebUrl(id.ToString(), repository);
            workItemLocation = location.WebURL.ToString();
            // ToBinary text can be parsed back to a long and turned into the same UTC DateTime
            // with DateTime.FromBinary.
            this.timeStamp = DateTime.UtcNow.ToBinary().ToString();
        }

        public WorkItemHistoryWrapper(String repositoryURL, String itemId, string summary, int id,string location,string timeStamp)
            : base(repositoryURL, itemId, id)
        {
            this.summary = summary;
            this.workItemId = id;
            workItemLocation = location;
            this.timeStamp = timeStamp;
        }

        #endregion

        /// <summary>
        /// Gets the RTC unique item Id;
        /// </summary>
        public string ItemId
        {
            get{
                return WorkItemItemID;
            }
        }
        /// <summary>
        /// Gets the RTC work item summary.
        /// </summary>
        public string Summary
        {
            get
            {
                return this.summary;
            }
        }

        /// <summary>
        /// Gets the RTC work item full URL.
        /// </summary>
        public string WorkItemLocation
        {
            get
            {
                return this.workItemLocation;
            }
        }

        /// <summary>
        /// Gets or sets the time stamp for the time of opening
        /// </summary>
        public string TimeStamp
        {
            get
            {
                return this.timeStamp;
            }
            set
            {
                // This is the only setter on the wrapper, and it accepts any string, so code that
                // parses TimeStamp must handle values that are not in ToBinary form.
                this.timeStamp = value;
            }
        }

        /// <summary>
        /// Gets the work item id
        /// </summary>
        public int Id
        {
            get
            {
                return this.workItemId;
            }
        }
    }
}
