/*
 * Models the work item result list. Each result row becomes a WorkItemListViewItem whose built-in
 * columns are typed properties and whose other columns sit in dictionaries keyed by attribute id.
 * WorkItemListViewDataProvider fills those rows, either from a whole ResultSetDTO, where each
 * row's labels and icon URLs are read by the index of the matching column header, or one attribute
 * at a time from values sent for a loaded work item. Both paths send generic values through
 * SetAttribute, which finds the property by reflection through the PREDEFINED and ADDITIONAL
 * tables. TimeStamp wraps date columns so they sort by parsed time and show in local time, the
 * work item sources compute the QueryView of columns and sorting for a result, and IWorkItem lists
 * attribute ids that are known or ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.explorer.internalimpl.queries;
using com.ibm.team.workitem.ui.wrappers;

namespace com.ibm.team.workitem.ui.explorer
{
    /// <summary>
    /// A work item as a row of the result list: the built-in attributes as properties (by column
    /// id, see GetPredefinedAttributes), the other attributes by id in CustomAttributes, and
    /// link attributes in LinkAttributes.
    /// </summary>
    public class WorkItemListViewItem
    {
        /// <summary>
        /// Each value must exactly name a public property of this class, since ContainsAttribute
        /// and SetAttribute look it up by reflection and use the result without a null check. Keys
        /// are the server's column ids; for example target maps to PlannedFor.
        /// </summary>
        private static readonly Dictionary<string, string> PREDEFINED = new Dictionary<string, string>
        {
            { "id", "Id" }, { "summary", "Summary" }, { "description", "Description" }, { "workItemType", "WorkItemType" },
            { "internalState", "State" }, { "internalPriority", "Priority" }, { "internalSeverity", "Severity" },
            { "internalResolution", "Resolution" }, { "owner", "Owner" }, { "creator", "Creator" }, { "modified", "Modified" },
            { "creationDate", "CreationDate" }, { "target", "PlannedFor" }, { "category", "FiledAgainst" }, { "foundIn", "FoundIn" },
            { "internalTags", "Tags" }, { "projectArea", "ProjectArea" }
        };

        /// <summary>
        /// Kept apart from PREDEFINED so callers can list these columns on their own, while the
        /// lookups in this class treat both tables alike.
        /// </summary>
        private static readonly Dictionary<string, string> ADDITIONAL = new Dictionary<string, string>
        {
            { "internalComments", "Comments" }, { "internalApprovals", "Approvals" }, { "internalSubscriptions", "Subscriptions" }
        };

        public WorkItemListViewItem()
        {
            // Both dictionaries are created here and their setters are private, so they are never
            // null for a row.
            CustomAttributes = new Dictionary<string, object>();
            LinkAttributes = new Dictionary<string, object>();
        }

        /// <summary>The built-in attributes: column id to property name.</summary>
        public static Dictionary<string, string> GetPredefinedAttributes()
        {
            return PREDEFINED;
        }

        /// <summary>The list attributes shown as text or links: column id to property name.</summary>
        public static Dictionary<string, string> GetAdditionalAttributes()
        {
            return ADDITIONAL;
        }

        public int Id { get; set; }
        public string ItemId { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public WorkItemType WorkItemType { get; set; }
        public State State { get; set; }
        public Priority Priority { get; set; }
        public Severity Severity { get; set; }
        public Resolution Resolution { get; set; }
        public string Owner { get; set; }
        public string Creator { get; set; }
        public TimeStamp Modified { get; set; }
        public TimeStamp CreationDate { get; set; }
        public string PlannedFor { get; set; }
        public string FiledAgainst { get; set; }
        public string FoundIn { get; set; }
        public string Tags { get; set; }
        public string Comments { get; set; }
        public string Approvals { get; set; }
        public string Subscriptions { get; set; }
        public ProjectAreaWorkingCopy ProjectArea { get; set; }
        public WorkItemDisplayWrapper Wrapper { get; set; }
        public Dictionary<string, object> CustomAttributes { get; private set; }
        public Dictionary<string, object> LinkAttributes { get; private set; }

        /// <summary>Whether the row has a value for the column.</summary>
        public bool ContainsAttribute(string attributeId)
        {
            string property;
            if (PREDEFINED.TryGetValue(attributeId, out property) || ADDITIONAL.TryGetValue(attributeId, out property))
            {
                // Reflection reads the mapped property; Id is an int whose boxed value is never
                // null, so the id column always counts as present.
                return GetType().GetProperty(property).GetValue(this, null) != null;
            }
            // Other ids count as present once SetAttribute has stored them, even when the stored
            // value is null.
            return CustomAttributes.ContainsKey(attributeId) || LinkAttributes.ContainsKey(attributeId);
        }

        public bool IsCustomAttribute(string attributeId)
        {
            return CustomAttributes.ContainsKey(attributeId);
        }

        public bool IsLinkAttribute(string attributeId)
        {
            return LinkAttributes.ContainsKey(attributeId);
        }

        /// <summary>Sets the value of a column: a built-in property, a link or a custom attribute.</summary>
        internal void SetAttribute(string attributeId, object value)
        {
            string property;
            if (PREDEFINED.TryGetValue(attributeId, out property) || ADDITIONAL.TryGetValue(attributeId, out property))
            {
                System.Reflection.PropertyInfo info = GetType().GetProperty(property);
                // A value of the property's type, or null, is stored as is. A value of another
                // type reaches a string property through ToString; for example an int 5 for
                // summary becomes "5". Any other mismatch, such as a string for Id or for State,
                // is skipped, and the property keeps its old value.
                if (value == null || info.PropertyType.IsInstanceOfType(value))
                {
                    info.SetValue(this, value, null);
                }
                else if (info.PropertyType == typeof(string))
                {
                    info.SetValue(this, value.ToString(), null);
                }
            }
            else if (attributeId.StartsWith("link:", StringComparison.Ordinal))
            {
                LinkAttributes[attributeId] = value;
            }
            else
            {
                CustomAttributes[attributeId] = value;
            }
        }
    }

    /// <summary>The rows of a result, and how many work items the query found in all.</summary>
    public class WorkItemListViewItems : WorkerThreadObservableCollection<WorkItemListViewItem>
    {
        public int TotalSize { get; set; }
    }

    /// <summary>Which columns show only an icon, and which an icon and a label.</summary>
    public static class WorkItemListViewItemHelper
    {
        public static readonly List<string> ICON_ONLY_ATTRIBUTES = new List<string> { "internalPriority", "internalSeverity" };
        public static readonly List<string> ICON_AND_LABEL_ATTRIBUTES = new List<string> { "internalState", "internalResolution" };
    }

    /// <summary>Turns the rows of a result set into list rows.</summary>
    public static class WorkItemListViewDataProvider
    {
        public static List<WorkItemListViewItem> GetWorkItems(ResultSetDTO result, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            List<WorkItemListViewItem> items = new List<WorkItemListViewItem>();
            // A result without rows gives an empty list. Rows keep the result's order, and each
            // row is filled against the same headers.
            foreach (ResultRowDTO row in result.Rows ?? new ResultRowDTO[0])
            {
                WorkItemListViewItem item = new WorkItemListViewItem();
                Fill(item, row, result.Headers, projectArea, monitor);
                items.Add(item);
            }
            return items;
        }

        /// <summary>Refreshes the row from the result set's row of the same work item, if it has one.</summary>
        public static void UpdateWorkItem(WorkItemListViewItem item, ResultSetDTO result, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            foreach (ResultRowDTO row in result.Rows ?? new ResultRowDTO[0])
            {
                // Rows are matched by ItemId with string equality. Every matching row is applied
                // in turn, so with duplicates the last one decides; with no match the item is
                // unchanged. Columns missing from the headers keep their old values.
                if (row.ItemId == item.ItemId)
                {
                    Fill(item, row, result.Headers, projectArea, monitor);
                }
            }
        }

        /// <summary>
        /// Puts one attribute value of a loaded work item (as the work item service sends it) into
        /// the row; the list shows it when it is refreshed.
        /// </summary>
        public static void UpdateWorkItem(WorkItemListViewItem item, string attributeId, object value, System.Windows.Controls.ListView listView)
        {
            // Without an item or an attribute id there is nothing to update.
            if (item == null || attributeId == null)
            {
                return;
            }
            // The row's own project area is reused for every value built below.
            ProjectAreaWorkingCopy projectArea = item.ProjectArea;
            com.ibm.team.workitem.rest.dto.ContentDTO content = value as com.ibm.team.workitem.rest.dto.ContentDTO;
            com.ibm.team.workitem.rest.dto.ContributorDTO contributor = value as com.ibm.team.workitem.rest.dto.ContributorDTO;
            UIItemDTO uiItem = value as UIItemDTO;
            // Wrapped values are unwrapped before the attribute switch: a content to its text and
            // a contributor to its name.
            if (content != null)
            {
                value = content.Content;
            }
            else if (contributor != null)
            {
                value = contributor.Name;
            }
            else if (uiItem != null)
            {
                Uri icon;
                // A missing or relative icon URL leaves icon null instead of failing.
                Uri.TryCreate(uiItem.IconUrl ?? string.Empty, UriKind.Absolute, out icon);
                // Enumerated columns are rebuilt from the item's id and label, where Fill only has
                // the label and uses it for both. These cases return at once and skip
                // SetAttribute.
                switch (attributeId)
                {
                    case "workItemType":
                        item.WorkItemType = new WorkItemType(uiItem.Id, uiItem.Label, icon, projectArea);
                        return;
                    case "internalState":
                        item.State = new State(uiItem.Id, uiItem.Label, icon, projectArea);
                        return;
                    case "internalPriority":
                        item.Priority = new Priority(uiItem.Id, uiItem.Label, icon, projectArea);
                        return;
                    case "internalSeverity":
                        item.Severity = new Severity(uiItem.Id, uiItem.Label, icon, projectArea);
                        return;
                    case "internalResolution":
                        item.Resolution = new Resolution(uiItem.Id, uiItem.Label, icon, projectArea);
                        return;
                    case "id":
                        return;
                }
                // Other UI items become a Literal when they have an icon and otherwise just their
                // label, then take the common path below.
                value = icon != null ? new Literal(uiItem.Id, attributeId, uiItem.Label, icon, projectArea) : uiItem.Label;
            }
            // A single update never changes a row's id or project area. Dates are wrapped in a
            // TimeStamp built from the value's text, and null clears them.
            switch (attributeId)
            {
                case "id":
                case "projectArea":
                    return;
                case "modified":
                case "creationDate":
                    item.SetAttribute(attributeId, value != null ? new TimeStamp(value.ToString()) : null);
                    return;
            }
            // Everything else goes through SetAttribute, so a value that fits no built-in property
            // is dropped, and unknown ids land in LinkAttributes or CustomAttributes.
            item.SetAttribute(attributeId, value);
        }

        private static void Fill(WorkItemListViewItem item, ResultRowDTO row, ColumnHeaderDTO[] headers, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            int id;
            // A missing or non-numeric id gives 0; for example "123" gives 123 and "abc" gives 0.
            item.Id = Int32.TryParse(row.Id, out id) ? id : 0;
            item.ItemId = row.ItemId;
            item.ProjectArea = projectArea;
            // Without a project area there is no repository, so no icons are fetched and the
            // wrapper gets no repository URI.
            ITeamRepository repository = projectArea != null ? projectArea.Parent : null;
            // Labels and IconUrls run parallel to headers: index i of each belongs to column i.
            // Arrays shorter than headers give null for the columns they lack.
            for (int i = 0; headers != null && i < headers.Length; i++)
            {
                string label = row.Labels != null && i < row.Labels.Length ? row.Labels[i] : null;
                string iconUrl = row.IconUrls != null && i < row.IconUrls.Length ? row.IconUrls[i] : null;
                // Icons are looked up only for a non-empty URL and a known repository, and each
                // lookup receives the monitor.
                Uri icon = String.IsNullOrEmpty(iconUrl) || repository == null ? null : ImageLocationFetcher.GetImageLocation(iconUrl, repository, monitor);
                string attributeId = headers[i].AttributeId;
                switch (attributeId)
                {
                    case "id":
                        break;
                    case "workItemType":
                        // The row carries only the display label, so it serves as both the id and
                        // the label of these values.
                        item.WorkItemType = new WorkItemType(label, label, icon, projectArea);
                        break;
                    case "internalState":
                        item.State = new State(label, label, icon, projectArea);
                        break;
                    case "internalPriority":
                        item.Priority = new Priority(label, label, icon, projectArea);
                        break;
                    case "internalSeverity":
                        item.Severity = new Severity(label, label, icon, projectArea);
                        break;
                    case "internalResolution":
                        item.Resolution = new Resolution(label, label, icon, projectArea);
                        break;
                    case "modified":
                    case "creationDate":
                        // A date label becomes a TimeStamp, and a missing label clears the date.
                        item.SetAttribute(attributeId, label != null ? new TimeStamp(label) : null);
                        break;
                    case "projectArea":
                        // The project area column is skipped because ProjectArea was already set
                        // from the parameter.
                        break;
                    default:
                        // Columns with an icon become a Literal, and the rest are stored as the
                        // label text, both through SetAttribute.
                        item.SetAttribute(attributeId, icon != null ? new Literal(label, attributeId, label, icon, projectArea) : label);
                        break;
                }
            }
            // Built after the loop so it sees the Summary and Id just set; a result without a
            // summary column gives it a null summary.
            item.Wrapper = new WorkItemDisplayWrapper(repository != null ? repository.ConnectionInfo.RepositoryURI : null, item.ItemId, item.Summary, item.Id);
        }
    }

    /// <summary>The query of the result list: its view (columns, sorting) and its source.</summary>
    public interface IWorkItemQuery
    {
        QueryView View { get; set; }

        com.ibm.team.workitem.ui.explorer.internalimpl.IWorkItemSource WorkItemSource { get; }
    }
}

namespace com.ibm.team.workitem.ui.explorer.attributes
{
    /// <summary>A date attribute value, as the server sends it and as the list shows it.</summary>
    public class TimeStamp : IComparable
    {
        public TimeStamp(string value)
        {
            Value = value;
            DateTime date;
            // The text is parsed with the invariant culture. Text without an offset counts as UTC,
            // and the result is held in UTC. If parsing fails, Date stays null and only Value is
            // kept.
            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
            {
                Date = date;
            }
        }

        public string Value { get; private set; }

        public DateTime? Date { get; private set; }

        /// <summary>The date in the user's culture and time zone, or the text as sent.</summary>
        public string FormattedTime
        {
            // The UTC date is converted to local time and formatted with the current culture's
            // short "g" pattern; unparsed text is shown as sent.
            get { return Date.HasValue ? Date.Value.ToLocalTime().ToString("g", CultureInfo.CurrentCulture) : Value; }
        }

        public int CompareTo(object obj)
        {
            // Anything that is not a TimeStamp, including null, sorts before this one.
            TimeStamp other = obj as TimeStamp;
            if (other == null)
            {
                return 1;
            }
            // Nullable.Compare puts a missing Date before any real date and treats two missing
            // ones as equal, so unparsed values gather at the start of an ascending sort.
            return Nullable.Compare(Date, other.Date);
        }

        public override string ToString()
        {
            return FormattedTime;
        }
    }
}

namespace com.ibm.team.workitem.ui.explorer.internalimpl
{
    using com.ibm.team.workitem.ui.explorer.internalimpl.queries;

    /// <summary>
    /// The common part of the work item sources: the view of a source's results, which shows the
    /// statement's columns and sorting, or else the default columns sorted by id.
    /// </summary>
    public abstract class AbstractWorkItemSource : IWorkItemSource
    {
        /// <summary>
        /// Used when the expression is not a Statement or selects no columns; the order here is the
        /// column order of the view.
        /// </summary>
        private static readonly string[] DEFAULT_COLUMNS = { "workItemType", "id", "summary", "owner", "internalState", "internalPriority", "internalSeverity", "modified" };

        public abstract string Name { get; }
        public abstract ITeamRepository TeamRepository { get; }
        public abstract ProjectAreaWorkingCopy ProjectArea { get; }
        public abstract object Definition { get; }
        public abstract WorkItemRetrievalStrategy RetrievalStrategy { get; }
        public abstract bool IsEditable { get; }
        public abstract bool IsScored { get; }
        public abstract bool IsResolved { get; }

        /// <summary>Sources do not reveal relationships in the list unless they say so.</summary>
        public virtual bool HasRelationShips
        {
            get { return false; }
        }

        public abstract void Resolve(IProgressMonitor monitor);

        public abstract QueryView GetView(string defaultId);

        protected QueryView ComputeView(Expression expression, string defaultId, string name)
        {
            Statement statement = expression as Statement;
            // The statement's own column list is used only when it has entries; the defaults are
            // copied into a new list.
            List<string> columnIds = statement != null && statement.SelectClause.Columns.Count > 0
                ? statement.SelectClause.Columns : new List<string>(DEFAULT_COLUMNS);
            List<QueryViewColumn> columns = new List<QueryViewColumn>();
            foreach (string columnId in columnIds)
            {
                columns.Add(new QueryViewColumn(columnId, QueryViewColumnSortDirection.NONE, 0, 100, true));
            }
            // Scored sources get a score column at the end unless the statement already selects
            // one. It is created with 60 where the other columns have 100.
            if (IsScored && !columnIds.Contains("score"))
            {
                columns.Add(new QueryViewColumn("score", QueryViewColumnSortDirection.NONE, 0, 60, true));
            }
            // An empty sort list counts as none, and the view is then built with the overload that
            // takes no sort criteria. The view id is defaultId, or the name when no default id is
            // given.
            List<SortCriteria> sortCriteria = statement != null && statement.SortCriteria.Count > 0 ? statement.SortCriteria : null;
            return sortCriteria != null
                ? new QueryView(TeamRepository, defaultId ?? name, name, columns, sortCriteria)
                : new QueryView(TeamRepository, defaultId ?? name, name, columns);
        }
    }

    /// <summary>A result the caller already has (for example from a plan), shown without a query.</summary>
    public class PreFetchedResultWorkItemSource : AbstractWorkItemSource
    {
        private readonly ProjectAreaWorkingCopy projectArea;
        private readonly string name;
        private WorkItemRetrievalStrategy retrievalStrategy;

        public PreFetchedResultWorkItemSource(ResultSetDTO result, ProjectAreaWorkingCopy projectArea, string name)
        {
            Result = result;
            this.projectArea = projectArea;
            this.name = name;
        }

        public ResultSetDTO Result { get; private set; }

        public override string Name { get { return name; } }
        /// <summary>
        /// The repository comes from the project area, so a source without one has no repository to
        /// give its views.
        /// </summary>
        public override ITeamRepository TeamRepository { get { return projectArea != null ? projectArea.Parent : null; } }
        public override ProjectAreaWorkingCopy ProjectArea { get { return projectArea; } }
        public override object Definition { get { return Result; } }
        public override bool IsEditable { get { return false; } }
        public override bool IsScored { get { return false; } }
        public override bool IsResolved { get { return true; } }

        public override WorkItemRetrievalStrategy RetrievalStrategy
        {
            get
            {
                // Created on first use with a null argument and then reused on every later call.
                if (retrievalStrategy == null)
                {
                    retrievalStrategy = new WorkItemRetrievalStrategy(null);
                }
                return retrievalStrategy;
            }
        }

        /// <summary>
        /// Nothing to resolve, which matches IsResolved always being true.
        /// </summary>
        public override void Resolve(IProgressMonitor monitor)
        {
        }

        /// <summary>The view shows the result's own columns.</summary>
        public override QueryView GetView(string defaultId)
        {
            List<QueryViewColumn> columns = new List<QueryViewColumn>();
            // A missing result or header array gives a view without columns. Otherwise the columns
            // follow the header order, with no sorting and no score column.
            foreach (ColumnHeaderDTO header in Result != null && Result.Headers != null ? Result.Headers : new ColumnHeaderDTO[0])
            {
                columns.Add(new QueryViewColumn(header.AttributeId, QueryViewColumnSortDirection.NONE, 0, 100, true));
            }
            return new QueryView(TeamRepository, defaultId ?? name, name, columns);
        }
    }
}

namespace com.ibm.team.workitem.common.model
{
    /// <summary>The attributes every work item has, by id.</summary>
    public static class IWorkItem
    {
        /// <summary>
        /// Array.IndexOf compares with string equality, so these lookups are case-sensitive.
        /// </summary>
        private static readonly string[] KNOWN = { "id", "summary", "description", "workItemType", "internalState", "internalPriority",
            "internalSeverity", "internalResolution", "owner", "creator", "modified", "creationDate", "target", "category", "foundIn",
            "internalTags", "projectArea", "teamArea", "internalComments", "internalApprovals", "internalSubscriptions", "stateGroup" };

        /// <summary>Attributes that are no attribute values of the item (its identity and kind).</summary>
        private static readonly string[] IGNORED = { "itemId", "stateId", "contextId", "projectArea", "stateGroup" };

        public static bool IsKnownProperty(string attributeId)
        {
            return Array.IndexOf(KNOWN, attributeId) >= 0;
        }

        /// <summary>
        /// projectArea and stateGroup appear in both arrays, so they are known and ignored at once.
        /// </summary>
        public static bool ShouldIgnoreProperty(string attributeId)
        {
            return Array.IndexOf(IGNORED, attributeId) >= 0;
        }
    }
}
