/*
 * Navigator tree nodes whose type fixes their icon at construction through GetIconUri. Each node
 * carries no handle, a QueryDTO or a TeamAreaWorkingCopy, depending on the constructor used.
 * QueryTreeViewItem adds an IsEdited flag, false at creation; when it is set, a double-click
 * fetches the query again before opening it.
 */
namespace com.ibm.team.workitem.ui.navigator
{
	using System;

	using com.ibm.team.foundation.ui;
	using com.ibm.team.process.common;
	using com.ibm.team.workitem.query.rest.dto;
	using com.ibm.team.workitem.ui.resources;

	public class WorkItemTreeViewItem : TreeItem
	{
		public WorkItemTreeViewItem(string name, WorkItemTreeItemType type, TreeItem parent)
			: base(name, new WorkItemTreeItemUtil().GetIconUri(type), parent, null)
		{
			Type = type;
		}

		public WorkItemTreeViewItem(string name, WorkItemTreeItemType type, TreeItem parent, QueryDTO query)
			: base(name, new WorkItemTreeItemUtil().GetIconUri(type), parent, query)
		{
			Type = type;
		}

		public WorkItemTreeViewItem(string name, WorkItemTreeItemType type, TreeItem parent, TeamAreaWorkingCopy team)
			: base(name, new WorkItemTreeItemUtil().GetIconUri(type), parent, team)
		{
			Type = type;
		}

		/// <summary>
		/// The double-click, refresh and context-menu code all branch on this value.
		/// </summary>
		public WorkItemTreeItemType Type { get; set; }
	}

	public class QueryTreeViewItem : WorkItemTreeViewItem
	{
		public bool IsEdited { get; set; }

		public QueryTreeViewItem(string name, WorkItemTreeItemType type, TreeItem parent, QueryDTO query)
			: base(name, type, parent, query)
		{
			IsEdited = false;
		}
	}
}
