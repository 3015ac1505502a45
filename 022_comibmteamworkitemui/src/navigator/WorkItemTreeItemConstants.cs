/*
 * String keys and texts shared by the query navigator tree, plus integer scope codes. The strings
 * name data templates for query nodes and give messages for tracing failures while fetching or
 * refreshing nodes. The scope codes pick which set of predefined queries a lookup collects.
 */
namespace com.ibm.team.workitem.ui.navigator
{
	public static class WorkItemTreeItemConstants
	{
		public const string QUERIES_DATA_TEMPLATE = "QueriesDataTemplate";
		public const string PERSONAL_QUERIES_DATA_TEMPLATE = "PersonalQueriesDataTemplate";
		public const string SHARED_QUERIES_DATA_TEMPLATE = "SharedQueriesDataTemplate";
		public const string TEAM_QUERIES_DATA_TEMPLATE = "TeamQueriesDataTemplate";
		public const string QUERY_DATA_TEMPLATE = "QueryDataTemplate";


		/// <summary>
		/// Traced as a warning by GetProjectArea when the walk up the Parent chain reaches null
		/// without meeting a TATreeItem.
		/// </summary>
		public const string PROJECT_AREA_TREE_ITEM_NOT_FOUND = "The root project area tree item was not found.";
		public const string QUERY_REFRESH_ERROR = "Error while refreshing the query node";
		public const string FETCH_MY_QUERIES_ERROR = "Error while fetching children of My Queries";
		public const string FETCH_SHARED_QUERIES_ERROR = "Error while fetching children of Shared Queries";
		public const string FETCH_PROJECT_AREA_QUERIES_ERROR = "Error while fetching children of My Queries";
		public const string FETCH_TEAM_AREA_QUERIES_ERROR = "Error while fetching children of Shared Queries";
		public const string FETCH_INDIVIDUALLY_SHARED_QUERIES_ERROR =
			"Error while fetching children of Individually Shared Queries";

		/// <summary>
		/// The predefined-queries folder passes SCOPE_PROJECT_AREA when it collects the queries
		/// that belong to one project area.
		/// </summary>
		public static int SCOPE_PERSONAL = 0;
		public static int SCOPE_OTHER_CONTRIBUTORS = 1;
		public static int SCOPE_TEAM_AREA = 2;
		public static int SCOPE_PROJECT_AREA = 3;
	}
}
