/*
 * TeamDashboardPersistenceManager maps each dashboard section object to its UserPreference and
 * writes those entries to a preference file. TeamDashboardProjectAreaPreference stores the shared
 * project area selection in the same file, resolves stored ids against the currently connected
 * project areas, and announces a new selection through TeamDashboardEventMediator.
 * MultipleQuerySectionView runs its data model's queries in the background, groups all result rows
 * by a column picked from the group-by menu, and shows the groups as a list or as a bar chart. The
 * mediator turns the process connection and login events into one dashboard status event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.preferences;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.usercontrols.expander;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.teamdashboard.view;

namespace com.ibm.team.workitem.ui.teamdashboard
{
    /// <summary>
    /// The team dashboard sections of the user (current work, future work, approvals, requests,
    /// query sections), kept as preferences in one file: one preference per section, found again
    /// by its section.
    /// </summary>
    public class TeamDashboardPersistenceManager
    {
        public const string SECTION_TYPE_CURRENT_WORK = "currentWorkSection";
        public const string SECTION_TYPE_FUTURE_WORK = "futureWorkSection";
        public const string SECTION_TYPE_APPROVAL_PENDING = "pendingApprovalsSection";
        public const string SECTION_TYPE_APPROVAL_REQUEST = "pendingRequestsSection";
        /// <summary>
        /// The section type strings are the preference keys that GetPreferencesOfType looks up.
        /// </summary>
        public const string SECTION_TYPE_QUERY = "querySection";
        /// <summary>
        /// TeamDashboardProjectAreaPreference uses the same file name, so both classes read and
        /// write one file.
        /// </summary>
        private const string FILE = "teamdashboard.prefs";

        private static readonly TeamDashboardPersistenceManager instance = new TeamDashboardPersistenceManager();
        /// <summary>
        /// Filled only by AddPreference and UpdatePreferenceInCache; a section never registered
        /// there gets null from GetPreferenceForSection.
        /// </summary>
        private readonly Dictionary<AbstractExpanderItem, UserPreference> sections = new Dictionary<AbstractExpanderItem, UserPreference>();

        private TeamDashboardPersistenceManager()
        {
        }

        public static TeamDashboardPersistenceManager Instance
        {
            get { return instance; }
        }

        private static UserPreferences Preferences
        {
            // Looked up again on every use rather than kept in a field.
            get { return UserPreferences.GetCurrentPreferences(FILE); }
        }

        public UserPreference[] GetPreferencesOfType(string sectionType)
        {
            return Preferences.GetPreferences(sectionType);
        }

        public UserPreference GetPreferenceForSection(AbstractExpanderItem section)
        {
            UserPreference preference;
            return sections.TryGetValue(section, out preference) ? preference : null;
        }

        /// <summary>A new section's preference: kept for the section and stored.</summary>
        public void AddPreference(AbstractExpanderItem section, UserPreference preference)
        {
            // The section is cached first, then the preference is added to the file and saved
            // straight away.
            sections[section] = preference;
            Preferences.AddPreference(preference);
            Preferences.Save();
        }

        /// <summary>The preference a section was loaded from (or has changed): kept for it and stored.</summary>
        public void UpdatePreferenceInCache(AbstractExpanderItem section, UserPreference preference)
        {
            // Unlike AddPreference this does not save; UpdatePreferences writes the change later.
            sections[section] = preference;
            Preferences.UpdatePreference(preference);
        }

        public void DeletePreference(AbstractExpanderItem section)
        {
            UserPreference preference;
            // An unknown section changes nothing and saves nothing.
            if (sections.TryGetValue(section, out preference))
            {
                sections.Remove(section);
                Preferences.RemovePreference(preference);
                Preferences.Save();
            }
        }

        public void UpdatePreferences()
        {
            // Writes changes that UpdatePreferenceInCache left unsaved.
            Preferences.Save();
        }
    }

    /// <summary>
    /// The project areas the dashboard sections show: the selection all sections share, and the
    /// single default project area older versions kept, which sections take over until they
    /// have a selection of their own.
    /// </summary>
    public class TeamDashboardProjectAreaPreference
    {
        private const string FILE = "teamdashboard.prefs";
        private const string OLD_DEFAULT = "defaultProjectArea";
        private const string SELECTION = "projectAreaSelection";
        /// <summary>
        /// Created when the type is first used; the class has no other constructor call.
        /// </summary>
        private static readonly TeamDashboardProjectAreaPreference instance = new TeamDashboardProjectAreaPreference();
        /// <summary>
        /// Null when no old default was found, and cleared once a shared selection is made.
        /// </summary>
        private ProjectAreaWorkingCopy oldDefault;

        public static TeamDashboardProjectAreaPreference Instance
        {
            get { return instance; }
        }

        /// <summary>Whether an old default project area was found (see GetOldDefaultProjectAreaFromPreference).</summary>
        public bool HasOldPreference
        {
            get { return oldDefault != null; }
        }

        /// <summary>Reads the old default project area, when it is still connected.</summary>
        public void GetOldDefaultProjectAreaFromPreference()
        {
            UserPreference entry = UserPreferences.GetCurrentPreferences(FILE).GetPreferences(OLD_DEFAULT, "1");
            // A missing entry, or one whose project area is not connected now, leaves this null,
            // so HasOldPreference is false.
            oldDefault = entry != null ? Find(entry.Get("projectAreaUUID")) : null;
        }

        public ProjectAreaWorkingCopy GetprojectAreasInfoFromDefaultPreferencecs()
        {
            return oldDefault;
        }

        public bool IsCommonSelectionConfigured
        {
            // True as soon as any selection entry is stored, even if none of its project areas is
            // connected; GetSelectedProjectAreas can then be empty.
            get { return UserPreferences.GetCurrentPreferences(FILE).GetPreferences(SELECTION).Length > 0; }
        }

        /// <summary>The shared selection, as far as its project areas are still connected.</summary>
        public List<ProjectAreaWorkingCopy> GetSelectedProjectAreas()
        {
            return UserPreferences.GetCurrentPreferences(FILE).GetPreferences(SELECTION)
                .Select(p => Find(p.Get("projectAreaUUID"))).Where(p => p != null).ToList();
        }

        /// <summary>Makes the project areas the shared selection and tells the sections.</summary>
        public void ChangeProjectAreaSelection(List<ProjectAreaWorkingCopy> projectAreas)
        {
            UserPreferences preferences = UserPreferences.GetCurrentPreferences(FILE);
            // The old entries are removed first, so the new selection replaces the old one instead
            // of adding to it.
            foreach (UserPreference old in preferences.GetPreferences(SELECTION))
            {
                preferences.RemovePreference(old);
            }
            // Entries are keyed from 1: three project areas are stored as "1", "2" and "3".
            int i = 1;
            foreach (ProjectAreaWorkingCopy projectArea in projectAreas)
            {
                UserPreference entry = new UserPreference(SELECTION, (i++).ToString());
                entry.Put("projectAreaUUID", projectArea.DTO.ItemId);
                // Stored with the entry, but Find matches only on the project area id.
                entry.Put("repositoryUUID", projectArea.Parent.RepositoryId);
                preferences.AddPreference(entry);
            }
            preferences.Save();
            // Clearing the old default makes HasOldPreference false once a shared selection
            // exists.
            oldDefault = null;
            TeamDashboardEventMediator.Instance.RaiseProjectAreaforUnconfiguredSectionChanged(this, projectAreas);
        }

        private static ProjectAreaWorkingCopy Find(string projectAreaId)
        {
            // A null id gives null; otherwise the first connected project area with that item id,
            // or null if none matches.
            return projectAreaId == null ? null : ProcessClient.DefaultInstance.GetConnectedProjectAreas().Find(p => p.DTO.ItemId == projectAreaId);
        }
    }

    /// <summary>The sections of the team dashboard that share a project area selection.</summary>
    public class MultipleQuerySectionView : UserControl, IExpanderEmbeddedControl
    {
        private readonly ContentControl content = new ContentControl();
        private readonly QuerySectionListView listView = new QuerySectionListView();
        private readonly StackPanel barChart = new StackPanel { Margin = new Thickness(4) };
        private QuerySectionGroupbyMenuMannager groupByMenu;
        private QuerySectionShowAsMenuManager showAsMenu;
        private DynamicContentExpanderItem.SetEmbeddedControlStatus statusChanged;
        /// <summary>
        /// The last results, which GroupResultForNewGroupByField groups again without running the
        /// queries.
        /// </summary>
        private List<ResultSetDTO> results = new List<ResultSetDTO>();

        public MultipleQuerySectionView(MultipleQuerySectionDataModel dataModel)
        {
            DataModel = dataModel;
            Content = content;
            // Runs on every Loaded, so the section queries again each time it is put back into the
            // tree.
            Loaded += (sender, e) => Refresh();
        }

        public MultipleQuerySectionDataModel DataModel { get; private set; }

        /// <summary>Shown instead of the results while the section has no query or no connection.</summary>
        public QuerySectionInitialPage InitialPage { get; set; }

        public DynamicContentExpanderItem ParentExpanderItem { get; set; }

        public List<Control> CreateShowAsMenuItems(DynamicContentExpanderItem expander, QuerySectionShowAsMenuManager.ShowAsType showAs)
        {
            showAsMenu = new QuerySectionShowAsMenuManager();
            return showAsMenu.CreateMenu(expander, showAs);
        }

        public MenuItem CreateConfigureGroupbyMenu(DynamicContentExpanderItem expander, QuerySectionGroupbyMenuMannager.GroupByType groupBy)
        {
            groupByMenu = new QuerySectionGroupbyMenuMannager();
            return groupByMenu.CreateMenu(expander, groupBy);
        }

        public QuerySectionGroupbyMenuMannager.GroupByType GetGroupByKey()
        {
            // Before the menus exist the defaults are no grouping and bar chart.
            return groupByMenu != null ? groupByMenu.GroupBy : QuerySectionGroupbyMenuMannager.GroupByType.NO_GROUPING;
        }

        public QuerySectionShowAsMenuManager.ShowAsType GetShowAsKey()
        {
            return showAsMenu != null ? showAsMenu.ShowViewAs : QuerySectionShowAsMenuManager.ShowAsType.BAR_CHART;
        }

        public void SetControlStatusChangeDelegate(DynamicContentExpanderItem.SetEmbeddedControlStatus statusChangeDelegate)
        {
            statusChanged = statusChangeDelegate;
        }

        /// <summary>Runs the section's queries again in the background and shows their results.</summary>
        public void Refresh()
        {
            if (!DataModel.HasQueries || DataModel.HasUnresolvedConnections())
            {
                if (InitialPage != null)
                {
                    // The initial page is told whether the queries or the connections are missing.
                    InitialPage.ChangeVisibility(!DataModel.HasQueries, DataModel.HasUnresolvedConnections());
                }
                // With no InitialPage set, the section shows nothing.
                content.Content = InitialPage;
                return;
            }
            if (statusChanged != null)
            {
                // Called with true before the run and with false when it ends, whatever the
                // outcome.
                statusChanged(true);
            }
            IProgressViewer viewer = new VsStatusbarProgressViewer(this, WorkItemUIResources.TeamDashboard_RetrievingDataProgressMessage);
            OperationRunner<MultipleQuerySectionDataModel, List<ResultSetDTO>> runner = new OperationRunner<MultipleQuerySectionDataModel, List<ResultSetDTO>>(viewer);
            runner.Run((model, monitor) => model.RunQuery(monitor), DataModel, (model, result, cancelled, error) =>
            {
                if (statusChanged != null)
                {
                    statusChanged(false);
                }
                // On cancel or error the previous results stay as they were.
                if (!cancelled && error == null && result != null)
                {
                    results = result;
                    GroupResultForNewGroupByField();
                }
            });
        }

        /// <summary>Shows the last results again, grouped by the chosen field, as list or bar chart.</summary>
        public void GroupResultForNewGroupByField()
        {
            Dictionary<string, List<MultipleQuerySectionDataModel.ResultRowDTOExt>> groups = new Dictionary<string, List<MultipleQuerySectionDataModel.ResultRowDTOExt>>();
            foreach (ResultSetDTO result in results)
            {
                int summary, workItemIcon, priorityIcon;
                // Column positions are read per result, since each query's headers can differ.
                DataModel.GetIndexOfColumnsFromResult(result, out summary, out workItemIcon, out priorityIcon);
                int groupColumn = GroupColumn(result);
                QuerySectionInput query = DataModel.GetQueryFromResult(result);
                foreach (ResultRowDTO row in result.Rows ?? new ResultRowDTO[0])
                {
                    // The label of the group column when the row has it; otherwise the query's
                    // description. When no header matches, GroupColumn gives -1 and the rows group
                    // per query. A null key becomes the empty string.
                    string key = groupColumn >= 0 && row.Labels != null && groupColumn < row.Labels.Length ? row.Labels[groupColumn]
                        : query != null ? query.QueryDescription : string.Empty;
                    if (!groups.ContainsKey(key ?? string.Empty))
                    {
                        groups[key ?? string.Empty] = new List<MultipleQuerySectionDataModel.ResultRowDTOExt>();
                    }
                    // Each row carries its own result's column positions and repository, so rows
                    // from different queries can share one group.
                    groups[key ?? string.Empty].Add(new MultipleQuerySectionDataModel.ResultRowDTOExt
                    {
                        row = row, indexOfSummary = summary, indexOfWorkitemIcon = workItemIcon, indexOfPriorityIcon = priorityIcon,
                        repositoryId = query != null ? query.RepositoryUri : null
                    });
                }
            }
            listView.UpdateView(groups);
            barChart.Children.Clear();
            // The largest group sets the bar maximum: groups of 4, 10 and 2 give bars of 40%, 100%
            // and 20%; with no groups nothing is drawn.
            int max = groups.Count > 0 ? groups.Values.Max(g => g.Count) : 0;
            foreach (KeyValuePair<string, List<MultipleQuerySectionDataModel.ResultRowDTOExt>> group in groups)
            {
                DockPanel bar = new DockPanel { Margin = new Thickness(0, 1, 0, 1) };
                // The group key followed by its row count in parentheses, for example "key (4)",
                // at a fixed width so the bars line up.
                TextBlock label = new TextBlock { Text = group.Key + " (" + group.Value.Count + ")", Width = 160, TextTrimming = TextTrimming.CharacterEllipsis };
                DockPanel.SetDock(label, Dock.Left);
                bar.Children.Add(label);
                // As the last child of the DockPanel, the bar fills the width left after the
                // label.
                bar.Children.Add(new ProgressBar { Maximum = max, Value = group.Value.Count, Height = 12 });
                barChart.Children.Add(bar);
            }
            // Both views are built before switching, so SwitchView can change the view later
            // without grouping again.
            SwitchView();
        }

        /// <summary>Shows the results as the chosen kind of view.</summary>
        public void SwitchView()
        {
            // Only LIST shows the list; every other show-as value shows the bar chart.
            content.Content = GetShowAsKey() == QuerySectionShowAsMenuManager.ShowAsType.LIST ? (UIElement)listView : barChart;
        }

        /// <summary>The column of the result the grouping reads, or -1 for grouping by query.</summary>
        private int GroupColumn(ResultSetDTO result)
        {
            string attributeId;
            switch (GetGroupByKey())
            {
                case QuerySectionGroupbyMenuMannager.GroupByType.OWNER: attributeId = "owner"; break;
                case QuerySectionGroupbyMenuMannager.GroupByType.PLANNED_FOR: attributeId = "target"; break;
                case QuerySectionGroupbyMenuMannager.GroupByType.WI_TYPE: attributeId = "workItemType"; break;
                case QuerySectionGroupbyMenuMannager.GroupByType.CREATED_BY: attributeId = "creator"; break;
                case QuerySectionGroupbyMenuMannager.GroupByType.PRIORITY: attributeId = "internalPriority"; break;
                case QuerySectionGroupbyMenuMannager.GroupByType.SEVERITY: attributeId = "internalSeverity"; break;
                // Other group-by values are matched by their enum name.
                default: attributeId = GetGroupByKey().ToString(); break;
            }
            for (int i = 0; result.Headers != null && i < result.Headers.Length; i++)
            {
                // A header matches on the mapped id or on the lowercase enum name; the first match
                // wins.
                if (result.Headers[i].AttributeId == attributeId || result.Headers[i].AttributeId == GetGroupByKey().ToString().ToLowerInvariant())
                {
                    return i;
                }
            }
            return -1;
        }
    }
}

namespace com.ibm.team.workitem.ui.teamdashboard.view
{
    /// <summary>The project areas newly chosen for the sections that had none.</summary>
    public class TeamDashboardProjectAreaSelectionChangedEventArgs : EventArgs
    {
        public TeamDashboardProjectAreaSelectionChangedEventArgs(List<ProjectAreaWorkingCopy> projectAreas)
        {
            ProjectAreas = projectAreas;
        }

        public List<ProjectAreaWorkingCopy> ProjectAreas { get; private set; }
    }

    /// <summary>Tells the dashboard sections about the shared project area selection.</summary>
    public class TeamDashboardEventMediator
    {
        /// <summary>
        /// Created on first use; its constructor subscribes to the process events once for this
        /// single instance.
        /// </summary>
        private static readonly TeamDashboardEventMediator instance = new TeamDashboardEventMediator();

        public static TeamDashboardEventMediator Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The sections learn that project areas were connected, disconnected, logged in or out
        /// (their work items change).
        /// </summary>
        private TeamDashboardEventMediator()
        {
            com.ibm.team.process.common.events.ProcessEventMediator processEvents = com.ibm.team.process.common.events.ProcessEventMediator.DefaultInstance;
            // All four process events are forwarded as the same status event with their original
            // sender; their event data is dropped.
            processEvents.ProjectAreasConnected += (sender, e) => RaiseTeamDashboardProjectAreaStatusChanged(sender);
            processEvents.ProjectAreaDisconnected += (sender, e) => RaiseTeamDashboardProjectAreaStatusChanged(sender);
            processEvents.ProjectAreasLoggedIn += (sender, e) => RaiseTeamDashboardProjectAreaStatusChanged(sender);
            processEvents.ProjectAreaLoggedOut += (sender, e) => RaiseTeamDashboardProjectAreaStatusChanged(sender);
        }

        /// <summary>The connection or login of project areas changed.</summary>
        public event EventHandler TeamDashboardProjectAreaStatusChanged;

        public void RaiseTeamDashboardProjectAreaStatusChanged(object sender)
        {
            // Copied to a local so a handler removed between the null check and the call cannot
            // cause a null call.
            EventHandler handler = TeamDashboardProjectAreaStatusChanged;
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised by TeamDashboardProjectAreaPreference.ChangeProjectAreaSelection with the new
        /// selection.
        /// </summary>
        public event EventHandler<TeamDashboardProjectAreaSelectionChangedEventArgs> ProjectAreaforUnconfiguredSectionChanged;

        /// <summary>
        /// Asked for a new, empty query section; the handler returns the sections it created.
        /// </summary>
        public event Func<IProgressMonitor, List<AbstractExpanderItem>> AddNewQuerySection;

        /// <summary>Returns the new sections of every handler (empty without handlers).</summary>
        public List<AbstractExpanderItem> RaiseAddNewQuerySection(IProgressMonitor monitor)
        {
            List<AbstractExpanderItem> sections = new List<AbstractExpanderItem>();
            Func<IProgressMonitor, List<AbstractExpanderItem>> handlers = AddNewQuerySection;
            if (handlers != null)
            {
                // Each handler is called on its own, because calling the multicast delegate
                // directly would return only the last handler's list; null lists are skipped.
                foreach (Func<IProgressMonitor, List<AbstractExpanderItem>> handler in handlers.GetInvocationList())
                {
                    List<AbstractExpanderItem> created = handler(monitor);
                    if (created != null)
                    {
                        sections.AddRange(created);
                    }
                }
            }
            return sections;
        }

        public void RaiseProjectAreaforUnconfiguredSectionChanged(object sender, List<ProjectAreaWorkingCopy> projectAreas)
        {
            EventHandler<TeamDashboardProjectAreaSelectionChangedEventArgs> handler = ProjectAreaforUnconfiguredSectionChanged;
            if (handler != null)
            {
                // Each raise builds new event arguments around the list it was given.
                handler(sender, new TeamDashboardProjectAreaSelectionChangedEventArgs(projectAreas));
            }
        }
    }
}
