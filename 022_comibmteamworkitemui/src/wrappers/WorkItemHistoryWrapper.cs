/*
 * A work item wrapper for the history list that adds a summary, a web location, a numeric id and a
 * timestamp, plus attribute details filled in later by WorkItemWrapperUtil. The constructors that
 * take a repository build the location from the id with WorkItemWebUrl, while the others store the
 * location they are given. The timestamp defaults to the current UTC time as DateTime.ToBinary
 * text. The numeric id is kept in this class's own field alongside the value passed to the base
 * constructor.
 */
using System;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.repository.client;
using com.ibm.team.process.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.web.location;
using com.ibm.team.process.common;


namespace com.ibm.team.workitem.ui.wrappers
{
    public class WorkItemHistoryWrapper : WorkItemWrapper
    {
        private string summary;
        /// <summary>
        /// Holds DateTime.ToBinary as a decimal string, which DateTime.FromBinary(long.Parse(...))
        /// turns back into a date.
        /// </summary>
        private string timeStamp;
        private int workItemId;
        private string workItemLocation;

        //Constructors
        public WorkItemHistoryWrapper(string repositoryURL, string itemId,
            string summary, string location, int id)
            : this(repositoryURL, itemId, summary, id, location, System.DateTime.UtcNow.ToBinary().ToString())
        {
        }
       
        /// <summary>
        /// The repository URL comes from the repository's connection info, and the same repository
        /// is used to build the web location.
        /// </summary>
        public WorkItemHistoryWrapper(string itemId,
            string summary, int id, ITeamRepository repository)
            : base(repository.ConnectionInfo.RepositoryURI, itemId, id)
        {
            this.summary = summary;
            workItemId = id;
            // The location is built from the id's text, so id 42 passes "42".
            ResourceLocation location = WorkItemWebUrl.GetViewWorkItemWebUrl(id.ToString(), repository);
            workItemLocation = location.WebURL.ToString();
            timeStamp = System.DateTime.UtcNow.ToBinary().ToString();
        }

        public WorkItemHistoryWrapper(string repositoryURL, string itemId,
            string summary, int id, ITeamRepository repository)
            : base(repositoryURL, itemId, id)
        {
            this.summary = summary;
            workItemId = id;
            ResourceLocation location = WorkItemWebUrl.GetViewWorkItemWebUrl(id.ToString(), repository);
            workItemLocation = location.WebURL.ToString();
            timeStamp = System.DateTime.UtcNow.ToBinary().ToString();
        }

        /// <summary>
        /// Stores the location and timestamp exactly as given, null included; the other
        /// constructors funnel into this one or repeat its assignments.
        /// </summary>
        public WorkItemHistoryWrapper(string repositoryURL, string itemId,
            string summary, int id, string location, string timeStamp)
            : base(repositoryURL, itemId, id)
        {
            this.summary = summary;
            workItemId = id;
            workItemLocation = location;
            this.timeStamp = timeStamp;
        }

        //Properties
        public string ItemId
        {
            // Exposes the base WorkItemItemID under the name the rest of the UI uses.
            get { return WorkItemItemID; }
        }

        public string Summary
        {
            get { return summary; }
            set { summary = value; }
        }

        public string WorkItemLocation
        {
            get { return workItemLocation; }
        }

        public string TimeStamp
        {
            get { return timeStamp; }
            set { timeStamp = value; }
        }

        /// <summary>
        /// Setting Id does not rebuild WorkItemLocation, which keeps the id it was created with.
        /// </summary>
        public int Id
        {
            get { return workItemId; }
            set { workItemId = value; }
        }

        /// <summary>
        /// Filled from the "projectArea" attribute and used by WorkItemWrapperUtil to look up
        /// ProjectArea by UUID.
        /// </summary>
        public string ProjectAreaItemId
        {
            get;
            set;
        }
            

        public WorkItemType Type
        {
            get;
            set;
        }

        /// <summary>
        /// Its StateGroup is set from a later "stateGroup" attribute, and only when this is not
        /// null.
        /// </summary>
        public State State
        {
            get;
            set;
        }

        public Resolution Resolution
        {
            get;
            set;
        }

        public string OwnerItemId
        {
            get;
            set;
        }

        public ProjectAreaWorkingCopy ProjectArea
        {
            get;
            set;
        }
    }
}
