namespace com.ibm.team.workitem.ui.navigator
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Threading;

	using com.ibm.team.RTC.NET.diagnostic;
	using com.ibm.team.repository.client;
	using com.ibm.team.repository.common.query.ast;
	using com.ibm.team.repository.common;
	using com.ibm.team.process.common;
	using com.ibm.team.process.client;
	using com.ibm.team.workitem.query.rest.dto;
	using com.ibm.team.workitem.common.model;
	using com.ibm.team.workitem.common.query.rest;
	using com.ibm.team.workitem.client;
	using com.ibm.team.workitem.client.internalimpl;
	using com.ibm.team.workitem.client.cache;
	using com.ibm.team.workitem.common.query;
	using com.ibm.team.workitem.ui;
	using com.ibm.team.workitem.ui.resources;
	using com.ibm.team.workitem.ui.queries.predefined;

	/// <summary>
	/// Fills query tree nodes with their children, pulling the data from a TreeDataProvider for one
	/// project area.
	/// </summary>
	public class WorkItemTreeViewDataProvider
	{
		public WorkItemTreeViewDataProvider(ProjectAreaWorkingCopy projectAreaWorkingCopy)
		{
			TreeDataProvider = new TreeDataProvider(projectAreaWorkingCopy);
		}

		private TreeDataProvider TreeDataProvider { get; set; }

		#region IWorkItemTreeItem Children Methods

		/// <summary>
		/// add root item children to parent
		/// </summary>
		/// <param name="parent"> parent tree item </param>
		public void AddRootItemChildren(WorkItemTreeViewItem parent)
		{
			// Clears first so a repeat call replaces the three fixed folders rather than
			// duplicating them.
			parent.Clear();
			parent.Add(TreeDataProvider.GetTreeViewItemForMyQueriesFolder());
			parent.Add(TreeDataProvider.GetTreeViewItemForSharedQueriesFolder());
			parent.Add(TreeDataProvider.GetTreeViewItemForTeamAreaItems());
		}

		/// <summary>
		/// Unlike the sibling loaders this does not clear the parent; it depends on the caller
		/// having done so, as the refresh path does.
		/// </summary>
		public void AddPersonalQueriesChildren(WorkItemTreeViewItem parent)
		{
			try
			{
				QueryDTO[] queries = TreeDataProvider.GetPersonalQueriesList(true);

				foreach (QueryDTO query in queries)
				{
					WorkItemTreeViewItem loWorkItemTreeViewItem = TreeDataProvider.CreateQueryTreeViewItem(parent, query);

					parent.Add(loWorkItemTreeViewItem);
				}
			}
			catch (Exception e)
			{
				RTCTrace.Exception(e);
			}
		}

		public void AddSharedQueriesChildren(WorkItemTreeViewItem parent)
		{
			parent.Clear();

			WorkItemTreeViewItem individuallySharedWidget = TreeDataProvider.GetTreeViewItemForIndividuallySharedItems();
			// The individually shared folder may be null and is then left out; the team area
			// folder is always added.
			if (individuallySharedWidget != null)
			{
				parent.Add(individuallySharedWidget);
			}

			parent.Add(TreeDataProvider.GetTreeViewItemForTeamAreaItems());
		}

		public void AddPredefinedQueriesChildren(WorkItemTreeViewItem parent)
		{
			try
			{
				parent.Clear();

				Dictionary<string, IPredefinedQuery> predefinedQueriesForAllProjects = new Dictionary<string,IPredefinedQuery>();
				Dictionary<string, IPredefinedQuery> projectSpecificPredefinedQueries =
				    new Dictionary<string, IPredefinedQuery>();

				// if we show predefined queries at the top level then we want
				// to show all the predefined queries that are relative to this project area
				// and that are going to work. If this means showing links or some queries that
				// will not work well, then too bad. This is not an issue when the predefined queries
				// are in a sub-folder because then these queries are guaranteed to work.
				bool isTopLevel = true;

				TreeDataProvider.GetSharedPredefinedQueries(
				    WorkItemTreeItemConstants.SCOPE_PROJECT_AREA, isTopLevel, projectSpecificPredefinedQueries);

				// The folder label is taken from the first query's project area, which assumes all
				// project-specific queries share one.
				if (projectSpecificPredefinedQueries.Count > 0)
				{
					parent.Add(new WorkItemTreeViewItem(projectSpecificPredefinedQueries.Values.First().ProjectArea.Name, 
					    WorkItemTreeItemType.TEAM_QUERIES_FOLDER, parent));
					foreach (IPredefinedQuery query in projectSpecificPredefinedQueries.Values)
					{
						WorkItemTreeViewItem loWorkItemTreeViewItem = new WorkItemTreeViewItem(query.Definition.Name,
						    WorkItemTreeItemType.QUERY, parent, query.Definition);

						parent.Add(loWorkItemTreeViewItem);
					}
				}

				// Predefined queries that are relative to all Project Areas.  These are things like links and
				// it isn't obvious which project they would come from.  This calls findAvailablePredefinedQueries
				// once for each process that is in use among all the project areas.  If two project areas use the
				// same process, then they'll get listed twice in this list - kind of weird.
				// This displays the predefined sharing for all project areas for a couple of reasons:
				// 1) the predefined queries for all project areas panel provides this.
				// 2) We don't have a cache of process templates that this widget could access easily
				// This is only being shown now if Link queries exists.

                ProjectAreaWorkingCopy projectAreawc = TreeDataProvider.ProjectAreaWorkingCopy;


				if (projectAreawc != null)
				{
					IPredefinedQuerySharer sharer = PredefinedQuerySharerAggregator.SharerForProjectArea(projectAreawc.ProcessRuntimeIdObject);

					// only interested in queries for the the all project areas category that have a subcategory of LINK.
					IPredefinedQuery[] predefinedQueries = sharer.AllPredefinedQueries;
					foreach (IPredefinedQuery predefinedQuery in predefinedQueries)
					{
						if (PredefinedQueryConstants.CATEGORY_LINKED.Equals(predefinedQuery.QueryCategory))
						{
							// Keyed by QueryId, so a query reported twice is listed once, and the
							// last one seen wins.
							predefinedQueriesForAllProjects[predefinedQuery.QueryId] = predefinedQuery;
						}
					}

					foreach (IPredefinedQuery query in predefinedQueriesForAllProjects.Values)
					{
						WorkItemTreeViewItem loWorkItemTreeViewItem = new WorkItemTreeViewItem(query.Definition.Name,
						    WorkItemTreeItemType.QUERY, parent, query.Definition);

						parent.Add(loWorkItemTreeViewItem);
					}
				}
			}
			catch (Exception e)
			{
				// Any failure is traced and swallowed, leaving whatever children were already
				// added.
				RTCTrace.Exception(e);
			}
		}

		public void AddIndividuallySharedQueriesChildren(WorkItemTreeViewItem parent)
		{
			try
			{
				parent.Clear();

				QueryDTO[] queries = TreeDataProvider.GetIndividuallySharedQueriesList();

				foreach (QueryDTO query in queries)
				{
					WorkItemTreeViewItem loWorkItemTreeViewItem = TreeDataProvider.CreateQueryTreeViewItem(parent, query);

					parent.Add(loWorkItemTreeViewItem);
				}
			}
			catch (Exception e)
			{
				RTCTrace.Exception(e);
			}
		}

		public void AddTeamQueryChildren(WorkItemTreeViewItem parent)
		{
			try
			{
				// The parent's handle must be a TeamAreaWorkingCopy; any other handle throws here,
				// and the catch then only traces it.
				TeamAreaWorkingCopy teamAreaWC = (TeamAreaWorkingCopy)parent.Handle;
				QueryDTO[] queries = TreeDataProvider.GetSharedQueriesForTeamAreaFromFilteredQueries(teamAreaWC);

				foreach (QueryDTO query in queries)
				{
					WorkItemTreeViewItem loWorkItemTreeViewItem = TreeDataProvider.CreateQueryTreeViewItem(parent, query);

					parent.Add(loWorkItemTreeViewItem);
				}
			}
			catch (Exception e)
			{
				RTCTrace.Exception(e);
			}
		}

		public void AddTeamAreaSharedQueriesChildren(WorkItemTreeViewItem parent)
		{
			parent.Clear();

			try
			{
				IList<TeamAreaWorkingCopy> teamAreaWCList = TreeDataProvider.GetChildTeamAreasForDisplay((TeamAreaWorkingCopy)parent.Handle);
				foreach (TeamAreaWorkingCopy childTeamAreaWC in teamAreaWCList)
				{
					WorkItemTreeViewItem childTreeViewItem = CreateTeamQueriesTreeItem(childTeamAreaWC);
					parent.Add(childTreeViewItem);
				}
			}
			catch (Exception e)
			{
				RTCTrace.Exception(e);
			}
		}

		/// <summary>
		/// Helper method when adding children to the team area nodes.
		/// </summary>
		private WorkItemTreeViewItem CreateTeamQueriesTreeItem(TeamAreaWorkingCopy teamAreaWC)
		{
			// Created with a null parent; the parent link is left to whatever parent.Add does with
			// the item.
			return new WorkItemTreeViewItem(teamAreaWC.Name, WorkItemTreeItemType.TEAM_QUERIES_FOLDER, null, teamAreaWC);
		}
		#endregion "IWorkItemTreeItem Children Methods"

	}
}
