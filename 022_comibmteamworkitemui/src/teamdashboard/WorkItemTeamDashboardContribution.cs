/*
 * Builds the work-item sections of the team dashboard (current work, future work, pending
 * approvals and pending requests) each time the team central view loads. The constructor
 * subscribes OnTeamDashboardLoaded to the TeamCentralLoaded event, and that handler calls the four
 * Create…Section methods in a fixed order. Each of those methods reads either the old default
 * project area or the first saved preference of its section type, builds an
 * ExpressionSectionDataModel from a query expression and the fetch and sort lists filled by
 * Initialize, then wraps it in a view and expander with group-by, refresh and configure menus.
 * UpdateSectionPreferences and UpdateSectionPreferenceInCache write section state back through
 * TeamDashboardPersistenceManager, numbering new preferences from the static counter.
 */
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.preferences;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.usercontrols.expander;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.events;
using com.ibm.team.workitem.client.util;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.teamdashboard.handlers;
using com.ibm.team.workitem.ui.teamdashboard.view;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace com.ibm.team.workitem.ui.teamdashboard
{
    /// <summary>
    /// Holds the column and sort settings that every section's data model receives, and the helpers
    /// that turn saved preferences into expanders and expanders back into preferences.
    /// </summary>
    public class WorkItemTeamDashboardContribution 
    {
        /// <summary>
        /// Field names each section query fetches. Initialize fills it once, and the same list
        /// object is passed to all four ExpressionSectionDataModel constructors.
        /// </summary>
        private List<String> ColumnsToFetch;
        /// <summary>
        /// Columns to sort by. Initialize puts "id" here as the only entry, and SortDirections gets
        /// one matching entry.
        /// </summary>
        private List<String> SortColumns;
        /// <summary>
        /// Sort direction strings, one per entry in SortColumns. Initialize stores "false" for the
        /// "id" column.
        /// </summary>
        private List<String> SortDirections;

        /// <summary>
        /// Source of the second argument for each new UserPreference made in
        /// UpdateSectionPreferences. It is static, so all instances share it. It starts at 1 and is
        /// never reset: the first new preference gets "1", the next "2", and so on.
        /// </summary>
        static int counter = 1;

        //preference constants

        private const String ID = "id";
        /// <summary>
        /// Key in each project-area child preference that holds the repository id; it is written
        /// from Parent.RepositoryId and read back in GetprojectAreasInfoFromPreferencecs.
        /// </summary>
        private const String REPOSITORY_UUID = "repositoryuuid";
        /// <summary>
        /// Key in each project-area child preference that holds the project area's DTO ItemId.
        /// </summary>
        private const String PROJECT_AREA_UUID = "projectareauuid";
        /// <summary>
        /// Type name of the child preferences under a section preference. Each child describes one
        /// selected project area.
        /// </summary>
        private const String PROJECT_AREA_CONF = "projectareaconf";
        /// <summary>
        /// Key under which UpdateSectionPreferences stores the expander's Priority.
        /// </summary>
        private const String PRIORITY = "priority";
        /// <summary>
        /// Key for the section refresh interval. It is written as an int string and read back with
        /// int.TryParse.
        /// </summary>
        private const String REFRESH_INTERVAL = "refreshInterval";
        /// <summary>
        /// Key for section visibility. It is written with bool.ToString ("True"/"False") and read
        /// back with a case-insensitive comparison against "true".
        /// </summary>
        private const String VISIBILITY = "visibility";
        /// <summary>
        /// Key for the expanded state. It is stored and read the same way as VISIBILITY.
        /// </summary>
        private const String EXPANDED = "expanded";

        /// <summary>
        /// Key for the grouping mode. It is stored as the ViewGroupingEnum name and mapped back by
        /// GetGroupingType.
        /// </summary>
        private const String GROUPBY = "groupby";

        /// <summary>
        /// Wires the dashboard: the lambda subscribed here passes each AbstractExpanderItem through
        /// unchanged as an ExpanderItem, so the event receives the same section objects that
        /// OnTeamDashboardLoaded built.
        /// </summary>
        public WorkItemTeamDashboardContribution()
        {
            // Team central is the dashboard the process views show; its sections are ExpanderItems.
            ProcessUIEventMediator.DefaultInstance.TeamCentralLoaded += monitor => OnTeamDashboardLoaded(monitor).ConvertAll<ExpanderItem>(section => section);
            //Make sure the Query section manager singleton has been initialized and hence is subscribed to the ProcessUIEventMediator
            //to receive various event types
            QuerySectionManager manager = new QuerySectionManager();
            // Fills the fetch and sort lists. The Create…Section methods read them when the
            // TeamCentralLoaded handler runs.
            Initialize();
        }

        /// <summary>
        /// Activity executed when the Team Dashboard is opened
        /// </summary>
        /// <param name="monitor">The progress monitor</param>
        /// <returns>A dynamic content expander item with the content that should be displayed for the Activity section</returns>
        private List<AbstractExpanderItem> OnTeamDashboardLoaded(IProgressMonitor monitor)
        {
            // The monitor is replaced by the one BeginWork returns. Every later sub-monitor,
            // Worked and Done call in this method goes to that replacement.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.TeamDashboard_LoadingSections, 100);            
            List<AbstractExpanderItem> expanderList = new List<AbstractExpanderItem>();
            // Runs before any section is built, because each Create…Section method then checks
            // TeamDashboardProjectAreaPreference.Instance.HasOldPreference. That check decides
            // between the old default project area and the saved section preferences.
            TeamDashboardProjectAreaPreference.Instance.GetOldDefaultProjectAreaFromPreference();
            // WI Current Work Section
            AbstractExpanderItem currentWorkExpander = CreateCurrentWorkSection(new SubProgressMonitor(monitor, 20));
            // Sections are added to the list in creation order: current work, future work, pending
            // approvals, then pending requests.
            expanderList.Add(currentWorkExpander);
            monitor.Worked(30);
            // Set after CreateCurrentWorkSection has applied the saved expanded state, so this
            // section opens expanded on every load whatever the preference holds.
            currentWorkExpander.Expanded = true;
            // WI Future Work Section
            AbstractExpanderItem futureWorkExpander = CreateFutureWorkSection(new SubProgressMonitor(monitor, 20));
            expanderList.Add(futureWorkExpander);
            // Future work gets no override after creation, so it keeps the expanded state read
            // from its preference, or true when it has none.
            monitor.Worked(40);
			
            // Pending approvals Section
            AbstractExpanderItem pendingForApproval = CreatePendingApprovalsSection(new SubProgressMonitor(monitor, 20));
            expanderList.Add(pendingForApproval);
            monitor.Worked(30);
            // As with current work, this override replaces the saved expanded value for pending
            // approvals on every load.
            pendingForApproval.Expanded = true;
		
			// Pending requests Section
            AbstractExpanderItem pendingRequest = CreatePendingRequestSection(new SubProgressMonitor(monitor, 20));            
            expanderList.Add(pendingRequest);
            // Pending requests also keeps its saved expanded state.
            monitor.Worked(30);

            // Closes the replacement monitor created by BeginWork above.
            monitor.Done();
            
     
            // Returns the four sections. The constructor's lambda converts them to ExpanderItem
            // for the event.
            return expanderList;
        }


        /// <summary>
        /// Creates the Current Work Section
        /// </summary>
        private DynamicContentExpanderItem CreateCurrentWorkSection(IProgressMonitor monitor)
        {
            // This section reports on its own monitor, a 20-unit sub-monitor of the dashboard
            // load, and the finally block closes it.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.TeamDashboard_LoadingSavedSections, 100);
            // The try/finally makes monitor.Done run even if reading preferences or building the
            // view throws.
            try
            {
                TeamDashboardPersistenceManager persistenceMgr = TeamDashboardPersistenceManager.Instance;
                // May be null or empty; only element 0 is used below, so further saved preferences
                // of this type have no effect here.
                UserPreference[] preferences = persistenceMgr.GetPreferencesOfType(TeamDashboardPersistenceManager.SECTION_TYPE_CURRENT_WORK);                
                UserPreference preference = null;           
                // Defaults used when no saved preference is read: refresh interval 5, visible,
                // expanded, and an empty grouping string that GetGroupingType turns into
                // NOGROUPING.
                int refreshInterval = 5;
                bool isSectionVisible = true;
                bool isExpended = true;
                string groupingType = string.Empty;
                List<ProjectAreaSectionInput> conInfo = null;
                //Consider the first one only for now.                

                if (TeamDashboardProjectAreaPreference.Instance.HasOldPreference)
                {
                    //If initial dashbaoard defaults and no user-preferences for PA configuration then takes old preferences and need to migrate to user-preferences else will load user-preference.
                    ProjectAreaWorkingCopy prjAreaInfo = TeamDashboardProjectAreaPreference.Instance.GetprojectAreasInfoFromDefaultPreferencecs();
                    // When there is no default project area, conInfo stays null. The data model
                    // then gets no project-area configuration, and the view relies on its
                    // InitialPageForMissingProjectArea.
                    if (prjAreaInfo != null)
                    {
                        // Builds a one-entry list from the old default: the project area's DTO
                        // ItemId plus its parent's RepositoryId.
                        conInfo = new List<ProjectAreaSectionInput> { new ProjectAreaSectionInput { ProjectAreaItemId = prjAreaInfo.DTO.ItemId, RepositoryId = prjAreaInfo.Parent.RepositoryId } };
                    }                                        
                }
                else if (preferences != null && preferences.Length > 0)
                {
                    // This branch runs only without an old preference. If it runs, preference
                    // stays non-null, which later routes the section to
                    // UpdateSectionPreferenceInCache instead of creating a new preference.
                    preference = preferences[0];
                    string refreshIntervalStr = preference.Get(REFRESH_INTERVAL);
                    String visibility = preference.Get(VISIBILITY);
                    String expanded = preference.Get(EXPANDED);
                    groupingType = preference.Get(GROUPBY);
                    // int.TryParse writes 0 to its out argument on failure. A missing or
                    // non-numeric value therefore gives a refresh interval of 0, not the default
                    // 5; "10" gives 10.
                    int.TryParse(refreshIntervalStr, out refreshInterval);
                    // Once a saved preference exists, a missing or empty key means collapsed.
                    // "True" (as written by bool.ToString) or "TRUE" gives true; "yes" gives
                    // false.
                    isExpended = !String.IsNullOrEmpty(expanded) && expanded.Equals("true", StringComparison.InvariantCultureIgnoreCase);
                    // Same rule as the expanded flag: anything but a case-insensitive "true" hides
                    // the section.
                    isSectionVisible = !String.IsNullOrEmpty(visibility) && visibility.Equals("true", StringComparison.InvariantCultureIgnoreCase);

                   // Returns an empty list, not null, when the preference has no project-area
                   // children. The data model is then still configured, with no project areas.
                   conInfo = GetprojectAreasInfoFromPreferencecs(preference);
                }               

                // WI Current Work Section
                Statement expression = QueryUtils.CreateCurrentWorkExpression();
                // Records progress after the query expression is built; the finally block's Done
                // completes the rest.
                monitor.Worked(10);
                // The data model receives the expression, refresh interval and the shared
                // fetch/sort lists from Initialize.
                ExpressionSectionDataModel dataModel = new ExpressionSectionDataModel(expression, refreshInterval, ColumnsToFetch, SortColumns, SortDirections);
                // Only the exact enum name "ITERATION" selects iteration grouping; any other
                // string, including the empty default, gives NOGROUPING.
                dataModel.GroupingType = GetGroupingType(groupingType);
                if (conInfo != null)
                {
                    // Applies the project areas from either the old default or the saved children.
                    dataModel.SetProjectAreaConfigInfofromPreferences(conInfo);
                    if (TeamDashboardProjectAreaPreference.Instance.HasOldPreference)
                    {
                        // HasOldPreference is checked again here so the model knows its project
                        // area came from the old default rather than from a section preference.
                        dataModel.IsOldPreferenceConsidered = true;
                    }
                }

                // The section type constant passed here is the same one used to look up this
                // section's saved preferences above.
                ExpressionSectionView expSectionView = new ExpressionSectionView(dataModel, WorkItemUIResources.TeamDashBoard_CurrentWorkView.Trim(), TeamDashboardPersistenceManager.SECTION_TYPE_CURRENT_WORK);
                // The menu list is handed to the expander while still empty and is filled further
                // down.
                List<Control> menuItems = new List<Control>();
                DynamicContentExpanderItem currentWorkExpanderSection1 = new DynamicContentExpanderItem(WorkItemUIResources.TeamDashboard_CurrentWorkTitle.Trim(), menuItems, expSectionView, true, 8);
                currentWorkExpanderSection1.IsShowExpanderControlTrue = true;
                currentWorkExpanderSection1.ExpanderToolTip = WorkItemUIResources.TeamDashBoard_CurrentWorkView;
                // Page the view can show for a missing project area; it gets both the expander and
                // the data model.
                expSectionView.InitialPage = new InitialPageForMissingProjectArea(currentWorkExpanderSection1, dataModel);
                // Links the view back to its expander, making the reference two-way with the
                // expander's content argument.
                expSectionView.ParentExpanderItem = currentWorkExpanderSection1;

                //Configure menu
                RoutedUICommand commandConfigure = new RoutedUICommand();
                // The Configure menu item takes its command and binding from this handler through
                // CreateConfigureSectionMenuItem.
                ConfigureExpressionSectionCommandHandler configureExpresPageHandler = new ConfigureExpressionSectionCommandHandler(currentWorkExpanderSection1, expSectionView, commandConfigure);
                // Gets its own RoutedUICommand; both group-by menu items use it and are told apart
                // by CommandParameter.
                ExpressionViewGroupingHandler iterationGroupingHandler = new ExpressionViewGroupingHandler(currentWorkExpanderSection1, expSectionView, new RoutedUICommand());
                // The group-by submenu marks whichever item matches the grouping already set on
                // the data model.
                menuItems.Add(CreateGroupByIterationMenuItems(iterationGroupingHandler, dataModel.GroupingType));
                menuItems.Add(new Separator());                

                menuItems.Add(CreateRefreshSectionMenuItem(expSectionView));
                menuItems.Add(new Separator());

                menuItems.Add(CreateConfigureSectionMenuItem(configureExpresPageHandler));
                currentWorkExpanderSection1.MenuVisible = Visibility.Visible;                

              
                // Applies the expanded and visible state read from the preference, or the true
                // defaults.
                currentWorkExpanderSection1.Expanded = isExpended;
                currentWorkExpanderSection1.SectionVisible = isSectionVisible;
                // A saved preference is only registered in the persistence cache for this
                // expander. Otherwise (no saved one, or the old-preference path)
                // UpdateSectionPreferences builds a new preference from the section's current
                // state, and with persisted false it is added through AddPreference.
                if (preference != null)
                {
                    UpdateSectionPreferenceInCache(currentWorkExpanderSection1, preference);
                }
                else
                {
                    UpdateSectionPreferences(currentWorkExpanderSection1, expSectionView, false);
                }

                // The returned expander's Expanded value may still be overridden by
                // OnTeamDashboardLoaded.
                return currentWorkExpanderSection1;
            }
            finally
            {
                
                // Runs on both return and exception, closing this section's sub-monitor.
                monitor.Done();
            }
        }

        /// <summary>
        /// Creates the Future Work Section
        /// </summary>
        private DynamicContentExpanderItem CreateFutureWorkSection(IProgressMonitor monitor)
        {
            // Uses the same preference reading and defaults as CreateCurrentWorkSection, but with
            // the future-work section type and query expression.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.TeamDashboard_LoadingSavedSections, 100);
            try
            {
                TeamDashboardPersistenceManager persistenceMgr = TeamDashboardPersistenceManager.Instance;
                UserPreference[] preferences = persistenceMgr.GetPreferencesOfType(TeamDashboardPersistenceManager.SECTION_TYPE_FUTURE_WORK);                
                int refreshInterval = 5;
                bool isSectionVisible = true;
                bool isExpanded = true;
                UserPreference preference = null;
                String groupingType = string.Empty;
                List<ProjectAreaSectionInput> conInfo = null;

                // While an old preference exists, any saved future-work preferences are not read,
                // and preference stays null.
                if (TeamDashboardProjectAreaPreference.Instance.HasOldPreference)
                {
                   //If initial dashbaoard defaults and no user-preferences for PA configuration then takes old preferences and need to migrate to user-preferences else will load user-preference.
                   ProjectAreaWorkingCopy prjAreaInfo = TeamDashboardProjectAreaPreference.Instance.GetprojectAreasInfoFromDefaultPreferencecs();
                   if (prjAreaInfo != null)
                   {
                       conInfo = new List<ProjectAreaSectionInput> { new ProjectAreaSectionInput { ProjectAreaItemId = prjAreaInfo.DTO.ItemId, RepositoryId = prjAreaInfo.Parent.RepositoryId } };
                   }
                                       
                }

                //Consider the first one only for now.
                else if (preferences != null && preferences.Length > 0)
                {
                    // Only the first saved future-work preference is read.
                    preference = preferences[0];                    
                    string refreshIntervalStr = preference.Get(REFRESH_INTERVAL);
                    String visibility = preference.Get(VISIBILITY);
                    String expanded = preference.Get(EXPANDED);
                    groupingType = preference.Get(GROUPBY);
                    // A missing or non-numeric interval gives 0 here too, because of TryParse.
                    int.TryParse(refreshIntervalStr, out refreshInterval);
                    isExpanded = !String.IsNullOrEmpty(expanded) && expanded.Equals("true", StringComparison.InvariantCultureIgnoreCase);
                    isSectionVisible = !String.IsNullOrEmpty(visibility) && visibility.Equals("true", StringComparison.InvariantCultureIgnoreCase);

                    conInfo = GetprojectAreasInfoFromPreferencecs(preference);
                }               

                // WI FutureWork Section
                Statement expression = QueryUtils.CreateFutureWorkExpression();                
                // Unlike current work, no Worked call follows the expression here; progress jumps
                // to completion at Done.
                ExpressionSectionDataModel dataModel = new ExpressionSectionDataModel(expression, refreshInterval, ColumnsToFetch, SortColumns, SortDirections);
                dataModel.GroupingType = GetGroupingType(groupingType);
                if (conInfo != null)
                {
                    dataModel.SetProjectAreaConfigInfofromPreferences(conInfo);
                    if (TeamDashboardProjectAreaPreference.Instance.HasOldPreference)
                    {
                        dataModel.IsOldPreferenceConsidered = true;
                    }
                }

                ExpressionSectionView expSectionView = new ExpressionSectionView(dataModel, WorkItemUIResources.TeamDashBoard_FutureWorkView.Trim(), TeamDashboardPersistenceManager.SECTION_TYPE_FUTURE_WORK);
                List<Control> menuItems = new List<Control>();
                DynamicContentExpanderItem futureWorkExpanderSection1 = new DynamicContentExpanderItem(WorkItemUIResources.TeamDashboard_FutureWorkTitle.Trim(), menuItems,
                            expSectionView, true, 3);
                futureWorkExpanderSection1.ExpanderToolTip = WorkItemUIResources.TeamDashBoard_FutureWorkView;
                futureWorkExpanderSection1.IsShowExpanderControlTrue = true;
                expSectionView.InitialPage = new InitialPageForMissingProjectArea(futureWorkExpanderSection1, dataModel);
                expSectionView.ParentExpanderItem = futureWorkExpanderSection1;

                //Configure menu
                RoutedUICommand commandConfigure = new RoutedUICommand();
                ConfigureExpressionSectionCommandHandler configureExpresPageHandler = new ConfigureExpressionSectionCommandHandler(futureWorkExpanderSection1, expSectionView, commandConfigure);                

                ExpressionViewGroupingHandler iterationGroupingHandler = new ExpressionViewGroupingHandler(futureWorkExpanderSection1, expSectionView, new RoutedUICommand());
                // Checks the group-by item matching the grouping parsed from the preference.
                menuItems.Add(CreateGroupByIterationMenuItems(iterationGroupingHandler, dataModel.GroupingType));
                menuItems.Add(new Separator());                
                menuItems.Add(CreateRefreshSectionMenuItem(expSectionView));
                menuItems.Add(new Separator());
                menuItems.Add(CreateConfigureSectionMenuItem(configureExpresPageHandler));
                futureWorkExpanderSection1.MenuVisible = Visibility.Visible;
                // The saved expanded state stands for this section, because OnTeamDashboardLoaded
                // does not override it.
                futureWorkExpanderSection1.Expanded = isExpanded;
                futureWorkExpanderSection1.SectionVisible = isSectionVisible;
                // Registers an existing preference in the cache, or creates and adds a new one.
                if (preference != null)
                {
                    UpdateSectionPreferenceInCache(futureWorkExpanderSection1, preference);
                }
                else
                {
                    UpdateSectionPreferences(futureWorkExpanderSection1, expSectionView, false);
                }

                return futureWorkExpanderSection1;
            }
            finally
            {                
                // Closes this section's sub-monitor whether or not construction succeeded.
                monitor.Done();
            }
        }

        /// <summary>
        /// Creates the Pending for Approvals Section
        /// </summary>
        private DynamicContentExpanderItem CreatePendingApprovalsSection(IProgressMonitor monitor)
        {
            // Same structure as the other sections, but keyed to the approval-pending section
            // type.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.TeamDashboard_LoadingSavedSections, 100);
            try
            {
                TeamDashboardPersistenceManager persistenceMgr = TeamDashboardPersistenceManager.Instance;
                // Only element 0 of this array is used, and only when there is no old preference.
                UserPreference[] preferences = persistenceMgr.GetPreferencesOfType(TeamDashboardPersistenceManager.SECTION_TYPE_APPROVAL_PENDING);                
                int refreshInterval = 5;
                bool isSectionVisible = true;
                bool isExpended = true;
                 UserPreference preference = null;
                String groupingType = string.Empty;
                List<ProjectAreaSectionInput> conInfo = null;
                //Consider the first one only for now.
                if (TeamDashboardProjectAreaPreference.Instance.HasOldPreference)
                {
                    //If initial dashbaoard defaults and no user-preferences for PA configuration then takes old preferences and need to migrate to user-preferences else will load user-preference.
                    ProjectAreaWorkingCopy prjAreaInfo = TeamDashboardProjectAreaPreference.Instance.GetprojectAreasInfoFromDefaultPreferencecs();
                    // A null working copy leaves conInfo null, so no project-area configuration is
                    // set on the model.
                    if (prjAreaInfo != null)
                    {
                        conInfo = new List<ProjectAreaSectionInput> { new ProjectAreaSectionInput { ProjectAreaItemId = prjAreaInfo.DTO.ItemId, RepositoryId = prjAreaInfo.Parent.RepositoryId } };
                    }
                }

                else if (preferences != null && preferences.Length > 0)
                {
                    preference = preferences[0];
                    string refreshIntervalStr = preference.Get(REFRESH_INTERVAL);
                    String visibility = preference.Get(VISIBILITY);
                    String expanded = preference.Get(EXPANDED);
                    groupingType = preference.Get(GROUPBY);
                    // On parse failure the interval becomes 0.
                    int.TryParse(refreshIntervalStr, out refreshInterval);
                    isExpended = !String.IsNullOrEmpty(expanded) && expanded.Equals("true", StringComparison.InvariantCultureIgnoreCase);
                    isSectionVisible = !String.IsNullOrEmpty(visibility) && visibility.Equals("true", StringComparison.InvariantCultureIgnoreCase);

                    conInfo = GetprojectAreasInfoFromPreferencecs(preference);
                }               

                // WI Pending Approvals Section
                Statement expression = QueryUtils.CreatePendingApprovalsExpression();
                ExpressionSectionDataModel dataModel = new ExpressionSectionDataModel(expression, refreshInterval, ColumnsToFetch, SortColumns, SortDirections);
                dataModel.GroupingType = GetGroupingType(groupingType);
                if (conInfo != null)
                {
                    dataModel.SetProjectAreaConfigInfofromPreferences(conInfo);
                    if (TeamDashboardProjectAreaPreference.Instance.HasOldPreference)
                    {
                        dataModel.IsOldPreferenceConsidered = true;
                    }
                }

                // The message resource passed here is also used as the expander tooltip below.
                ExpressionSectionView expSectionView = new ExpressionSectionView(dataModel, WorkItemUIResources.TeamDashBoard_PendingApproval_message1.Trim(), TeamDashboardPersistenceManager.SECTION_TYPE_APPROVAL_PENDING);
                List<Control> menuItems = new List<Control>();
                DynamicContentExpanderItem pendingForApprovalExpanderSection = new DynamicContentExpanderItem(WorkItemUIResources.TeamDashBoard_PendingApprovals_Title.Trim(), menuItems,
                            expSectionView, true, 8);
                pendingForApprovalExpanderSection.IsShowExpanderControlTrue = true;
                pendingForApprovalExpanderSection.ExpanderToolTip = WorkItemUIResources.TeamDashBoard_PendingApproval_message1;
                expSectionView.InitialPage = new InitialPageForMissingProjectArea(pendingForApprovalExpanderSection, dataModel);
                expSectionView.ParentExpanderItem = pendingForApprovalExpanderSection;

                //Configure menu
                RoutedUICommand commandConfigure = new RoutedUICommand();
                ConfigureExpressionSectionCommandHandler configureExpresPageHandler = new ConfigureExpressionSectionCommandHandler(pendingForApprovalExpanderSection, expSectionView, commandConfigure);
                ExpressionViewGroupingHandler iterationGroupingHandler = new ExpressionViewGroupingHandler(pendingForApprovalExpanderSection, expSectionView, new RoutedUICommand());                
                menuItems.Add(CreateGroupByIterationMenuItems(iterationGroupingHandler, dataModel.GroupingType));
                menuItems.Add(new Separator());     

                menuItems.Add(CreateRefreshSectionMenuItem(expSectionView));
                menuItems.Add(new Separator());
                menuItems.Add(CreateConfigureSectionMenuItem(configureExpresPageHandler));
                // Reports half the work once the menus are built; Done in the finally block
                // completes the rest.
                monitor.Worked(50); 
                pendingForApprovalExpanderSection.MenuVisible = Visibility.Visible;
                // This value is overwritten by OnTeamDashboardLoaded, which sets pending approvals
                // expanded after creation.
                pendingForApprovalExpanderSection.Expanded = isExpended;
                pendingForApprovalExpanderSection.SectionVisible = isSectionVisible;
                // Chooses between registering the saved preference and creating a new one, as in
                // the other sections.
                if (preference != null)
                {
                    UpdateSectionPreferenceInCache(pendingForApprovalExpanderSection, preference);
                }
                else
                {
                    UpdateSectionPreferences(pendingForApprovalExpanderSection, expSectionView, false);
                }

                return pendingForApprovalExpanderSection;
            }
            finally
            {
                
                // Closes the monitor on every exit path.
                monitor.Done();
            }
        }

        /// <summary>
        /// Creates the Pending Requests Section
        /// </summary>
        private DynamicContentExpanderItem CreatePendingRequestSection(IProgressMonitor monitor)
        {
            // Same flow again, keyed to the approval-request section type, with the
            // pending-requests query.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.TeamDashboard_LoadingSavedSections, 100);
            try
            {
                TeamDashboardPersistenceManager persistenceMgr = TeamDashboardPersistenceManager.Instance;
                // Saved approval-request preferences; only the first is used.
                UserPreference[] preferences = persistenceMgr.GetPreferencesOfType(TeamDashboardPersistenceManager.SECTION_TYPE_APPROVAL_REQUEST);
                int refreshInterval = 5;
                bool isSectionVisible = true;
                bool isExpended = true;
                UserPreference preference = null;
                String groupingType = string.Empty;
                List<ProjectAreaSectionInput> conInfo = null;

                //Consider the first one only for now.
                if (TeamDashboardProjectAreaPreference.Instance.HasOldPreference)
                {
                    //If initial dashbaoard defaults and no user-preferences for PA configuration then takes old preferences and need to migrate to user-preferences else will load user-preference.
                    ProjectAreaWorkingCopy prjAreaInfo = TeamDashboardProjectAreaPreference.Instance.GetprojectAreasInfoFromDefaultPreferencecs();
                    // Without a default project area, the view starts with no project areas
                    // configured.
                    if (prjAreaInfo != null)
                    {
                        conInfo = new List<ProjectAreaSectionInput> { new ProjectAreaSectionInput { ProjectAreaItemId = prjAreaInfo.DTO.ItemId, RepositoryId = prjAreaInfo.Parent.RepositoryId } };
                    }
                }

                else if (preferences != null && preferences.Length > 0)
                {
                    preference = preferences[0];
                    string refreshIntervalStr = preference.Get(REFRESH_INTERVAL);
                    String visibility = preference.Get(VISIBILITY);
                    String expanded = preference.Get(EXPANDED);
                    groupingType = preference.Get(GROUPBY);
                    // A blank or invalid interval becomes 0.
                    int.TryParse(refreshIntervalStr, out refreshInterval);
                    isExpended = !String.IsNullOrEmpty(expanded) && expanded.Equals("true", StringComparison.InvariantCultureIgnoreCase);
                    isSectionVisible = !String.IsNullOrEmpty(visibility) && visibility.Equals("true", StringComparison.InvariantCultureIgnoreCase);

                    conInfo = GetprojectAreasInfoFromPreferencecs(preference);
                }               

                // WI Pending Requests Section
                Statement expression = QueryUtils.CreatePendingRequestsforUserExpression();
                ExpressionSectionDataModel dataModel = new ExpressionSectionDataModel(expression, refreshInterval, ColumnsToFetch, SortColumns, SortDirections);
                dataModel.GroupingType = GetGroupingType(groupingType);
                if (conInfo != null)
                {
                    dataModel.SetProjectAreaConfigInfofromPreferences(conInfo);
                    if (TeamDashboardProjectAreaPreference.Instance.HasOldPreference)
                    {
                        dataModel.IsOldPreferenceConsidered = true;
                    }
                }

                // The second pending-approval message resource serves as the view text and, below,
                // as the tooltip.
                ExpressionSectionView expSectionView = new ExpressionSectionView(dataModel, WorkItemUIResources.TeamDashBoard_PendingApproval_message2.Trim(), TeamDashboardPersistenceManager.SECTION_TYPE_APPROVAL_REQUEST);
                List<Control> menuItems = new List<Control>();
                DynamicContentExpanderItem pendingRequestsExpanderSection = new DynamicContentExpanderItem(WorkItemUIResources.TeamDashBoard_PendingRequests_Title.Trim(), menuItems,
                            expSectionView, true, 8);
                pendingRequestsExpanderSection.ExpanderToolTip = WorkItemUIResources.TeamDashBoard_PendingApproval_message2;
                pendingRequestsExpanderSection.IsShowExpanderControlTrue = true;
                expSectionView.InitialPage = new InitialPageForMissingProjectArea(pendingRequestsExpanderSection, dataModel);
                expSectionView.ParentExpanderItem = pendingRequestsExpanderSection;

                //Configure menu
                RoutedUICommand commandConfigure = new RoutedUICommand();
                ConfigureExpressionSectionCommandHandler configureExpresPageHandler = new ConfigureExpressionSectionCommandHandler(pendingRequestsExpanderSection, expSectionView, commandConfigure);
                ExpressionViewGroupingHandler iterationGroupingHandler = new ExpressionViewGroupingHandler(pendingRequestsExpanderSection, expSectionView, new RoutedUICommand());                
                menuItems.Add(CreateGroupByIterationMenuItems(iterationGroupingHandler, dataModel.GroupingType));
                menuItems.Add(new Separator());

                menuItems.Add(CreateRefreshSectionMenuItem(expSectionView));
                menuItems.Add(new Separator());
                menuItems.Add(CreateConfigureSectionMenuItem(configureExpresPageHandler));
                // Half the work is reported after the menus are built, as in pending approvals.
                monitor.Worked(50); 
                pendingRequestsExpanderSection.MenuVisible = Visibility.Visible;
                // Kept as read, since OnTeamDashboardLoaded does not override this section.
                pendingRequestsExpanderSection.Expanded = isExpended;
                pendingRequestsExpanderSection.SectionVisible = isSectionVisible;
                // Saved preference goes to the cache; otherwise a fresh one is added.
                if (preference != null)
                {
                    UpdateSectionPreferenceInCache(pendingRequestsExpanderSection, preference);
                }
                else
                {
                    UpdateSectionPreferences(pendingRequestsExpanderSection, expSectionView, false);
                }

                return pendingRequestsExpanderSection;
            }
            finally
            {                
                // Closes this section's monitor on both normal return and exception.
                monitor.Done();
            }
        }

        /**
        * Create the Configure menu item
        */
        private System.Windows.Controls.MenuItem CreateConfigureSectionMenuItem(CommandHandler handler)
        {
            System.Windows.Controls.MenuItem configureMenu = new System.Windows.Controls.MenuItem();
            configureMenu.Header = WorkItemUIResources.TeamDashboard_ConfigureMenu;
            // The item fires the handler's command, and the handler's binding is added on the item
            // itself. The command is then handled where the item raises it.
            configureMenu.Command = handler.Command;
            configureMenu.CommandBindings.Add(handler.Binding);
            return configureMenu;
        }

        /**
         * Create the Refresh menu item
         */
        private System.Windows.Controls.MenuItem CreateRefreshSectionMenuItem(IExpanderEmbeddedControl control)
        {
            // A new command per call, so each section's Refresh item is bound only to its own
            // section's handler.
            RoutedUICommand refreshCommand = new RoutedUICommand();
            System.Windows.Controls.MenuItem refreshMenu = new System.Windows.Controls.MenuItem();
            refreshMenu.Header = WorkItemUIResources.TeamDashboard_RefreshMenu;
            refreshMenu.Command = refreshCommand;
            // Icon is looked up by file name in the enabled-icons folder through
            // WorkItemImagePool.
            refreshMenu.Icon = WorkItemImagePool.GetImage("refresh.gif", "EnabledIcons/");
            RefreshSectionCommandHandler refreshSectionHandler = new RefreshSectionCommandHandler(control);
            // CmdCanExecute decides whether the item is enabled; CmdExecuted refreshes the control
            // passed in.
            refreshMenu.CommandBindings.Add(new CommandBinding(refreshCommand, refreshSectionHandler.CmdExecuted, refreshSectionHandler.CmdCanExecute));
            return refreshMenu;
        }

        /**
         * Create the GroupBy menu item
         */
        private MenuItem CreateGroupByIterationMenuItems(ExpressionViewGroupingHandler handler, ViewGroupingEnum groupingType)
        {
            MenuItem groupByMenu = new MenuItem();
            groupByMenu.Header = WorkItemUIResources.MyDashboardGroupByMenu;
            RoutedUICommand noGroupingCommand = new RoutedUICommand();
            MenuItem noGroupingMenu = new MenuItem();
            noGroupingMenu.Header = WorkItemUIResources.MyDashboardGroupByMenu_NoGrouping;
            // Both grouping items share the handler's single command; the CommandParameter value
            // tells the handler which grouping was chosen.
            noGroupingMenu.Command = handler.Command;
            noGroupingMenu.CommandParameter = ViewGroupingEnum.NOGROUPING;
            noGroupingMenu.IsCheckable = true;
            // Because groupingType holds one enum value, at most one of the two items starts
            // checked. GetGroupingType only ever yields NOGROUPING or ITERATION, so exactly one is
            // checked for sections built here.
            noGroupingMenu.IsChecked = groupingType.Equals(ViewGroupingEnum.NOGROUPING);            
            noGroupingMenu.CommandBindings.Add(handler.Binding);
            noGroupingMenu.IsEnabled = true;
            groupByMenu.Items.Add(noGroupingMenu);

            MenuItem targetDateMenu = new MenuItem();
            targetDateMenu.IsCheckable = true;
            targetDateMenu.Header = WorkItemUIResources.MyDashboardGroupByMenu_PlannedFor;
            targetDateMenu.Command = handler.Command;
            // The "planned for" item selects ITERATION grouping.
            targetDateMenu.CommandParameter = ViewGroupingEnum.ITERATION;
            targetDateMenu.IsChecked = groupingType.Equals(ViewGroupingEnum.ITERATION);
            targetDateMenu.CommandBindings.Add(handler.Binding);            
            targetDateMenu.IsEnabled = true;
            groupByMenu.Items.Add(targetDateMenu);
                        
            // Hands both items to the handler through MenuList.
            handler.MenuList = new List<MenuItem>{noGroupingMenu, targetDateMenu};
            return groupByMenu;
        }

        private void Initialize()
        {
            // Fields fetched for every section row: id, summary, internalPriority, workItemType
            // and target.
            ColumnsToFetch = new List<String>();
            ColumnsToFetch.Add(ID);
            ColumnsToFetch.Add("summary");
            ColumnsToFetch.Add("internalPriority");
            ColumnsToFetch.Add("workItemType");
            ColumnsToFetch.Add("target");

            SortColumns = new List<String>();
            // Sections are sorted by id only.
            SortColumns.Add(ID);

            SortDirections = new List<String>();
            // Direction for the id sort column, stored as the string "false".
            SortDirections.Add("false");
        }

        private List<ProjectAreaSectionInput> GetprojectAreasInfoFromPreferencecs(UserPreference node)
        {
            // One child preference per configured project area, as written by
            // UpdateSectionPreferences.
            UserPreference[] preferences = node.GetAllChildPreferencesOfType(PROJECT_AREA_CONF);
            List<ProjectAreaWorkingCopy> prjAreasInfo = new List<ProjectAreaWorkingCopy>(preferences.Length); 
            List<ProjectAreaSectionInput> conInfo = new List<ProjectAreaSectionInput>();
            // Produces one ProjectAreaSectionInput per child, in the order the children are
            // returned. With no children the result is an empty list, not null.
            foreach (UserPreference preference in preferences)
            {
                 String repositoryUUID = preference.Get(REPOSITORY_UUID);
                 String projectAreaUUID = preference.Get(PROJECT_AREA_UUID);
                 // Pairs the stored project-area UUID with its repository UUID; the child's ID key
                 // is not read back.
                 conInfo.Add(new ProjectAreaSectionInput { ProjectAreaItemId = projectAreaUUID, RepositoryId = repositoryUUID });                           
            }
            return conInfo;
        }

        /// <summary>
        /// Registers an already saved preference against the expander in the persistence manager's
        /// cache, without rebuilding it.
        /// </summary>
        public static void UpdateSectionPreferenceInCache(DynamicContentExpanderItem expander, UserPreference preference)
        {
            TeamDashboardPersistenceManager persistenceManager = TeamDashboardPersistenceManager.Instance;
            persistenceManager.UpdatePreferenceInCache(expander, preference);
        }

        /// <summary>
        /// Writes a section's current state into its preference. A preference not yet known for the
        /// expander is created and then cached or added depending on persisted. A known one is
        /// emptied, refilled and saved through UpdatePreferences. The Create…Section methods call
        /// it with persisted false.
        /// </summary>
        public static void UpdateSectionPreferences(DynamicContentExpanderItem expander, ExpressionSectionView view, bool persisted)
        {
            bool isNewPreference = false;
            ExpressionSectionDataModel dataModel = view.DataModel;
            TeamDashboardPersistenceManager persistenceMgr = TeamDashboardPersistenceManager.Instance;
            UserPreference preference = persistenceMgr.GetPreferenceForSection(expander);

            if (null == preference)
            {
                isNewPreference = true;

                // A new preference is named from the view's PreferenceTitleId and the next static
                // counter value, e.g. "1" for the first new one.
                preference = new UserPreference(view.PreferenceTitleId, (counter++).ToString());
            }

            if (!isNewPreference)
            {
                // An existing preference is emptied before the children and keys are written
                // again, so it reflects only the current state.
                preference.Clear();
            }


            // Child ids are 1-based in selection order: two selected project areas give children
            // with id "1" and "2".
            int i = 1;
            foreach (ProjectAreaWorkingCopy projectArea in dataModel.SelectedprojectAreas)
            {              
                UserPreference childPreference = new UserPreference(PROJECT_AREA_CONF);

                childPreference.Put(ID, i.ToString());
                // Stores the same repository id and project-area ItemId pair that the
                // old-preference path builds, so both paths are read back the same way.
                childPreference.Put(REPOSITORY_UUID, projectArea.Parent.RepositoryId);
                childPreference.Put(PROJECT_AREA_UUID, projectArea.DTO.ItemId);
                i++;

                preference.AddChildPreference(childPreference);

            }


            // Each value is stored as text in the form its reader expects. The interval is an int
            // string for int.TryParse. The booleans come from bool.ToString and are compared
            // case-insensitively. Grouping is the enum name checked by GetGroupingType.
            preference.Put(REFRESH_INTERVAL, dataModel.RefreshInterval.ToString());
            preference.Put(PRIORITY, expander.Priority.ToString());
            preference.Put(VISIBILITY, expander.SectionVisible.ToString());
            preference.Put(EXPANDED, expander.Expanded.ToString());
            preference.Put(GROUPBY, dataModel.GroupingType.ToString());
                    
           

            // Only a new preference needs registering: cached when persisted is true, added
            // otherwise. An existing one is already registered, so only UpdatePreferences is
            // called.
            if (isNewPreference)
            {
                if (persisted)
                    persistenceMgr.UpdatePreferenceInCache(expander, preference);
                else
                    persistenceMgr.AddPreference(expander, preference);
            }
            else
            {
                persistenceMgr.UpdatePreferences();
            }
        }

        private ViewGroupingEnum GetGroupingType(String typeStr)
        {
            // The comparison is ordinal and case-sensitive: "ITERATION" maps to ITERATION, while
            // "iteration", null or empty fall through.
            if (!string.IsNullOrEmpty(typeStr) && typeStr.Equals(ViewGroupingEnum.ITERATION.ToString()))
            {
                return ViewGroupingEnum.ITERATION;
            }
            // Default for every other input, including a missing GROUPBY key.
            return ViewGroupingEnum.NOGROUPING;
        }

    }

}
