/*
 * Factory helpers that turn work item and query actions into Location objects. Project-scoped
 * actions such as creating or editing become ProjectLocation instances keyed by the project area's
 * name and an action id, with key=value parameters. Viewing or running an existing item becomes a
 * ResourceLocation addressed by item name or object id. Each call builds a new object, and nothing
 * is cached or shared.
 */
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.utils
{
	using global::System.Collections.Generic;
	using com.ibm.team.process.common;
	using com.ibm.team.repository.common;
	using com.ibm.team.workitem.web.location;

	public static class WorkItemWebUrl
	{
	    public static readonly string FORWARD_SLASH = WorkItemUIResources.FORWARD_SLASH;
	    public static readonly string BACKWARD_SLASH = WorkItemUIResources.BACKWARD_SLASH;

		public const string BASIC_AUTHENTICATION_TYPE = "Basic";
		public const string DEFAULT_WEB_URI = "https://workitems.example";
		public const string ITEM_NAME_NS = "itemName";
		public const string ITEM_PATH_NS = "itemPath";
		public const string ITEM_COL_NS = "itemCol";
		public const string ITEM_OID_NS = "itemOid";
		public const string VIRTUAL_NS = "virtual";
		public const string VIRTUAL_PATH_NS = "virtualPath";
		public const string VIRTUAL_COL_NS = "virtualCol";
		public const string CONTENT_NS = "content";
		public const string QUERY_TYPE_NAME = "com.ibm.team.workitem.query.QueryDescriptor";
		public const string WORK_ITEM_TYPE_NAME = "com.ibm.team.workitem.WorkItem";
		public const string VIEW_WORK_ITEM = "com.ibm.team.workitem.viewWorkItem";
		public const string NEW_WORK_ITEM = "com.ibm.team.workitem.newWorkItem";
		public const string NEW_QUERY = "com.ibm.team.workitem.newQuery";
		public const string EDIT_QUERY = "com.ibm.team.workitem.editQuery";

		public static Location GetCreateQueryWebUrl(ProjectAreaWorkingCopy projectArea, string timeStamp)
		{
			const string tParam = "tq=";
			// param stays null for a missing or empty timestamp, so the location is built with no
			// parameters at all.
			string param = null;
			if (!string.IsNullOrEmpty(timeStamp))
			{
				param = tParam + timeStamp;
			}
			return new ProjectLocation(projectArea.Parent, projectArea.DTO.Name, NEW_QUERY, 
				param != null ? new[] { param } : null);
		}

		public static Location GetEditQueryWebUrl(string queryItemId, ProjectAreaWorkingCopy projectArea)
		{
			const string idParam = "id=";
			// queryItemId is not checked, so a null id yields just "id=".
			string param = idParam + queryItemId;
			return new ProjectLocation(projectArea.Parent, projectArea.DTO.Name, EDIT_QUERY, new[] { param });
		}

		public static Location GetRunQueryWebUrl(string queryItemId, ITeamRepository repository)
		{
			// Running a query uses a resource path rather than a project action, so only the
			// repository is needed, not a project area.
			return new ResourceLocation(repository, ITEM_OID_NS, QUERY_TYPE_NAME, queryItemId, null);
		}

		public static Location GetCreateWorkItemWebUrl(ProjectAreaWorkingCopy projectArea)
		{
			return new ProjectLocation(projectArea.Parent, projectArea.DTO.Name, NEW_WORK_ITEM, null);
		}

        /// <summary>
        /// The type parameter is always sent, and ts= is appended second only for a non-empty
        /// timestamp; type "T" with timestamp "5" gives "&amp;type=T&amp;ts=5" after the action.
        /// </summary>
        public static Location GetCreateWorkItemWebUrl(ProjectAreaWorkingCopy projectArea, string typeId, string timeStamp)
		{
			const string typeParam = "type=";
			string typeString = typeParam + typeId;
			const string tsParam = "ts=";
		    string tsString = null;
            if (!string.IsNullOrEmpty(timeStamp)){
                tsString = tsParam + timeStamp;
            }
		    string[] parms = tsString != null ? new[] { typeString, tsString } : new[] { typeString};
			return new ProjectLocation(projectArea.Parent, projectArea.DTO.Name, NEW_WORK_ITEM, parms);
		}

		/// <summary>
		/// Example: id "42" gives the relative path
		/// resource/itemName/com.ibm.team.workitem.WorkItem/42.
		/// </summary>
		public static ResourceLocation GetViewWorkItemWebUrl(string workItemID, ITeamRepository repository)
		{
			return new ResourceLocation(repository, ITEM_NAME_NS, WORK_ITEM_TYPE_NAME, workItemID, null);
		}

		/// <summary>
		/// The work item is looked up by its item id (UUID), for a work item whose number is not
		/// known.
		/// </summary>
		public static ResourceLocation GetViewWorkItemWebUrlFromItemID(string workItemItemID, ITeamRepository repository)
		{
			return new ResourceLocation(repository, ITEM_OID_NS, WORK_ITEM_TYPE_NAME, workItemItemID, null);
		}
	}
}
