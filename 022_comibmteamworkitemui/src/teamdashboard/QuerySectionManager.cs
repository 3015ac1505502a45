/*
 * Creates, loads and persists the dashboard's query sections. The constructor subscribes to two
 * mediator events: loading the team dashboard rebuilds every section saved in user preferences,
 * and a request for a new section builds an empty one and saves it at once. CreateNewQuerySection
 * is the shared builder. It creates the data model and MultipleQuerySectionView, wraps them in a
 * DynamicContentExpanderItem, and fills the section menu with show-as items, the group-by submenu,
 * refresh, delete and configure. UpdateSectionPreferences is the single write path for a section's
 * preference node; this class and both menu managers call it. Numeric section ids come from a
 * static counter shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.preferences;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.foundation.ui.usercontrols.expander;
using com.ibm.team.process.ui.events;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.teamdashboard.handlers;
using com.ibm.team.workitem.ui.teamdashboard.view;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;

namespace com.ibm.team.workitem.ui.teamdashboard
{
    class QuerySectionManager
    {
        /// <summary>
        /// Refresh interval used for a new section and for a saved section whose interval text does
        /// not parse as an integer.
        /// </summary>
        private const int DEFAULT_REFRESH_INTERVAL = 5;

        public QuerySectionManager()
        {
            //On Dashboard load , perform loading of saved related query sections.
            // Team central is the dashboard the process views show; its sections are ExpanderItems.
            ProcessUIEventMediator.DefaultInstance.TeamCentralLoaded += monitor => LoadPersistedQuerySections(monitor).ConvertAll<ExpanderItem>(section => section);
            
            //On Request to create new query section
            TeamDashboardEventMediator.Instance.AddNewQuerySection += OnCreateNewQuerySection;
        }

        /// <summary>
        /// Perform steps for request to create new query section. (Section with empty query)
        /// </summary>
        private List<AbstractExpanderItem> OnCreateNewQuerySection(IProgressMonitor monitor)
        {
            // A new section gets the default name and interval, priority 15, starts expanded, has
            // no queries, no grouping and a bar chart view.
            AbstractExpanderItem item = CreateNewQuerySection(
                WorkItemUIResources.TeamDashboard_QuerySectionDefaultName,
                DEFAULT_REFRESH_INTERVAL, 15, true, null, QuerySectionGroupbyMenuMannager.GroupByType.NO_GROUPING, QuerySectionShowAsMenuManager.ShowAsType.BAR_CHART, monitor);

            // CreateNewQuerySection always returns a DynamicContentExpanderItem, so this cast does
            // not yield null.
            DynamicContentExpanderItem dynamicExpander = item as DynamicContentExpanderItem;
            //Persist new query section in user preferences
            UpdateSectionPreferences(dynamicExpander, dynamicExpander.Control as MultipleQuerySectionView, true, false);
            dynamicExpander.Expanded = true;
            monitor.Done();
            return new List<AbstractExpanderItem> { item };
        }

        /// <summary>
        /// Source of preference node ids, shared across all instances; it is read and incremented
        /// only when UpdateSectionPreferences finds no node for a section.
        /// </summary>
        private static int counter = 1;

        /// <summary>
        /// Creates a query section item
        /// </summary>
        private AbstractExpanderItem CreateNewQuerySection(
            string sectionName,
            int refreshInterval,
            int priority,
            bool isExpanded,
            System.Collections.Generic.IList<QuerySectionInput> queries,
            QuerySectionGroupbyMenuMannager.GroupByType groupby, 
            QuerySectionShowAsMenuManager.ShowAsType showAsType,
            IProgressMonitor monitor)
        {
            // Progress is counted against 100 units; the Worked calls below report 50, 80 and 90
            // of them.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.TeamDashboard_CreatingQuerySection, 100);

            // Queries are copied in when given; a null list leaves the section empty, as for a
            // newly requested section.
            MultipleQuerySectionDataModel dataModel = new MultipleQuerySectionDataModel(refreshInterval);
            if (queries != null)
            {
                foreach (QuerySectionInput input in queries)
                {
                    dataModel.Queries.Add(input);
                }
            }

            MultipleQuerySectionView multiQuerySectionView = new MultipleQuerySectionView(dataModel);

            List<Control> menuItems = new List<Control>();
            // The menu list is handed to the expander while still empty and filled below on the
            // same list instance.
            DynamicContentExpanderItem expanderItem = new DynamicContentExpanderItem(sectionName, menuItems, multiQuerySectionView, isExpanded, priority);
            // Set before the menus are built, since both menu builders are also given this
            // expander.
            multiQuerySectionView.ParentExpanderItem = expanderItem;

            RoutedUICommand cmd = new RoutedUICommand();
            // One handler serves both the configure menu item and the initial page shown by the
            // view.
            ConfigureQuerySectionCommandHandler configQuerySectionHandler = new ConfigureQuerySectionCommandHandler(expanderItem, multiQuerySectionView, cmd);
                        
            // Final menu order: show-as choices, separator, group-by submenu, separator, refresh,
            // delete, separator, configure.
            menuItems.AddRange(multiQuerySectionView.CreateShowAsMenuItems(expanderItem, showAsType));
            menuItems.Add(new Separator());
            menuItems.Add(multiQuerySectionView.CreateConfigureGroupbyMenu(expanderItem, groupby));
            monitor.Worked(50);

            menuItems.Add(new Separator());

            menuItems.Add(CreateRefreshSectionMenuItem(multiQuerySectionView));
            monitor.Worked(80);

            menuItems.Add(CreateDeleteSectionMenuItem(expanderItem));
            menuItems.Add(new Separator());
            menuItems.Add(CreateConfigureSectionMenuItem(configQuerySectionHandler));
            monitor.Worked(90);

            expanderItem.MenuVisible = System.Windows.Visibility.Visible;
            expanderItem.SectionVisible = true;
            // The initial page gets the same configure handler and data model as the section.
            multiQuerySectionView.InitialPage = new QuerySectionInitialPage(configQuerySectionHandler, dataModel);

            return expanderItem;
        }

        #region Load Persisted query sections

        /// <summary>
        /// Load saved query sections.
        /// </summary>
        public List<AbstractExpanderItem> LoadPersistedQuerySections(IProgressMonitor monitor)
        {
            // Returns the sections that were built successfully; a preference that throws while
            // building is logged and left out, and an empty list is returned when no preferences
            // come back.
            List<AbstractExpanderItem> items = new List<AbstractExpanderItem>();
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.TeamDashboard_LoadingSavedSections, 100);
            monitor.Worked(10);

            TeamDashboardPersistenceManager persistance = TeamDashboardPersistenceManager.Instance;
            //Get user preferences for query sections
            UserPreference[] unodes = persistance.GetPreferencesOfType(TeamDashboardPersistenceManager.SECTION_TYPE_QUERY);
            if (unodes != null)
            {
                //1-> Initial sections for repository, project area
                int remaingToPercentage = 10;
                // Integer share of the remaining 90 units per section; with 4 saved sections it is
                // 90 / 4 = 22, and each section reports 10 + 22 = 32 units. Zero preferences skip
                // the loop, so the zero branch only guards the division.
                int sectionPercentage = unodes.Length == 0 ? 0 : 90 / unodes.Length;

                foreach (UserPreference unode in unodes)
                {
                    /*
                     * Resolve properties
                     */
                    string name = unode.Get("name");
                    string sRefresh = unode.Get("refreshInterval");
                    string strVisibility = unode.Get("visibility");
                    int refresh;
                    // A missing or non-numeric interval falls back to the default of 5.
                    bool b = Int32.TryParse(sRefresh, out refresh);
                    if (!b)
                    {
                        refresh = DEFAULT_REFRESH_INTERVAL;
                    }

                    // Bad or missing groupby and showAs text fall back to no grouping and bar
                    // chart.
                    QuerySectionGroupbyMenuMannager.GroupByType groupbyType = QuerySectionGroupbyMenuMannager.GetGroupbyType(unode.Get("groupby"));
                    QuerySectionShowAsMenuManager.ShowAsType showAsType = QuerySectionShowAsMenuManager.GetShowAsType(unode.Get("showAs"));

                    
                    try
                    {
                        
                        //Get queries for each peristed section
                        List<QuerySectionInput> queries = GetQueries(unode, monitor);

                        // Saved sections are built collapsed with priority 15; the stored priority
                        // value is not read here.
                        AbstractExpanderItem item = CreateNewQuerySection(
                                                    name,
                                                    refresh, 15, false, queries, groupbyType, showAsType, monitor);

                        // Visible only when the stored text equals "true" ignoring case, which
                        // matches the "True" written from a bool by UpdateSectionPreferences;
                        // anything else, including a missing value, hides the section.
                        item.SectionVisible = (!string.IsNullOrEmpty(strVisibility) && (0 == String.Compare(strVisibility, "true", StringComparison.InvariantCultureIgnoreCase)));

                        MultipleQuerySectionDataModel model = GetDataModel(item);
                        if (model != null)
                        {
                            // Only a section backed by a MultipleQuerySectionView has a model; for
                            // any other control the connection step is skipped.
                            model.ResolveConnections(monitor);
                        }

                        items.Add(item);

                        //Load user preferences
                        UpdateSectionPreferenceInCache(item as DynamicContentExpanderItem, unode);
                    }
                    catch (Exception e)
                    {
                        // A failing section is only traced at Info level with its name and
                        // exception; loading continues with the next one.
                        RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "Can not create section: " + name + ":" + e);
                    }
                    
                    // Progress advances even for a section that failed.
                    monitor.Worked(remaingToPercentage + sectionPercentage);
                }
            }
            
            return items;
        }

        /// <summary>
        /// Load queries which are not present in TeamConfiguration
        /// </summary>
        private List<QuerySectionInput> GetQueries(UserPreference node, IProgressMonitor monitor)
        {
            // Reads the "query" child nodes of a section's preference; a child missing item id,
            // repository or project area is dropped rather than failing the section.
            UserPreference[] childNodes = node.GetAllChildPreferencesOfType("query");
            List<QuerySectionInput> queryInfos = new List<QuerySectionInput>(childNodes.Length);
            foreach (UserPreference child in childNodes)
            {
                string repositoryUrl = child.Get("repository");
                string projectAreaUUID = child.Get("projectAreaUUID");
                string queryItemId = child.Get("itemId");
                string name = child.Get("name");
                QuerySectionInput input = CreateQueryInput(queryItemId, name, repositoryUrl, projectAreaUUID, monitor);
                if (input != null)
                {
                    queryInfos.Add(input);
                }
            }
            return queryInfos;
        }

        private QuerySectionInput CreateQueryInput(string queryItemId, string name, string repositoryUrl, string projectAreaUUID, IProgressMonitor monitor)
        {
            // The name may be empty; only the three identifying values are required, and null
            // tells GetQueries to skip the entry.
            if (string.IsNullOrEmpty(queryItemId) || string.IsNullOrEmpty(repositoryUrl) || string.IsNullOrEmpty(projectAreaUUID))
            {
                return null;
            }
            return new QuerySectionInput(repositoryUrl, projectAreaUUID, queryItemId, name);
        }

        /// <summary>
        /// Null unless the item is a DynamicContentExpanderItem hosting a MultipleQuerySectionView.
        /// </summary>
        private MultipleQuerySectionDataModel GetDataModel(AbstractExpanderItem item)
        {
            if (item is DynamicContentExpanderItem)
            {
                IExpanderEmbeddedControl control = (item as DynamicContentExpanderItem).Control;
                if (control is MultipleQuerySectionView)
                {
                    return (control as MultipleQuerySectionView).DataModel;
                }
            }
            return null;
        }
        #endregion

        #region Section menus

        /// <summary>
        /// Create menu item for refreshing section
        /// </summary>
        private MenuItem CreateRefreshSectionMenuItem(IExpanderEmbeddedControl control)
        {
            // Each menu item gets its own command, and the binding sits on the item itself, so the
            // command raised by this item reaches only this section's refresh handler.
            RoutedUICommand cmd = new RoutedUICommand();
            MenuItem item = new MenuItem()
            {
                Header = WorkItemUIResources.TeamDashboard_RefreshMenu,
                Command = cmd,
                Icon = WorkItemImagePool.GetImage("refresh.gif", "EnabledIcons/"),
            };
            RefreshSectionCommandHandler refreshHandler = new RefreshSectionCommandHandler(control);
            item.CommandBindings.Add(new CommandBinding(cmd, refreshHandler.CmdExecuted, refreshHandler.CmdCanExecute));
            return item;
        }

        /// <summary>
        /// Create menu item for configuring query section
        /// </summary>
        private MenuItem CreateConfigureSectionMenuItem(CommandHandler handler)
        {
            // The configure command and its binding come from the handler, which the section's
            // initial page also uses.
            MenuItem item = new MenuItem() {Header = WorkItemUIResources.TeamDashboard_ConfigureMenu,
                                            Command = handler.Command, CommandBindings = { handler.Binding } };

            return item;
        }

        /// <summary>
        /// Create menu item for deleting section
        /// </summary>
        private MenuItem CreateDeleteSectionMenuItem(AbstractExpanderItem expanderItem)
        {
            // Same pattern as refresh: a private command bound on the item to a handler for this
            // one section.
            RoutedUICommand cmd = new RoutedUICommand();
            MenuItem item = new MenuItem()
            {
                Header = WorkItemUIResources.TeamDashboard_DeleteMenu,
                Command = cmd,
                Icon = WorkItemImagePool.GetImage("remove.gif", "EnabledIcons/"),
            };
            DeleteSectionHandler deleteHandler = new DeleteSectionHandler(expanderItem);
            item.CommandBindings.Add(new CommandBinding(cmd, deleteHandler.CmdExecuted, deleteHandler.CmdCanExecute));

            return item;
        }

        #endregion

        #region User preferences

        /// <summary>
        /// Update preference cache after load completion
        /// </summary>
        public static void UpdateSectionPreferenceInCache(DynamicContentExpanderItem expander, UserPreference preference)
        {
            TeamDashboardPersistenceManager instance = TeamDashboardPersistenceManager.Instance;
            instance.UpdatePreferenceInCache(expander, preference);
        }

        /// <summary>
        /// Update user preference
        /// </summary>
        public static void UpdateSectionPreferences(DynamicContentExpanderItem expander, MultipleQuerySectionView view, bool queriesUpdated, bool persisted)
        {
            bool added = false;
            MultipleQuerySectionDataModel model = view.DataModel;

            TeamDashboardPersistenceManager persistance = TeamDashboardPersistenceManager.Instance;

            UserPreference unode = persistance.GetPreferenceForSection(expander);
            if (unode == null)
            {
                added = true;
                // The node's id is the counter's current value, and the counter then moves on, so
                // ids run 1, 2, 3 for sections saved in one session.
                unode = new UserPreference(TeamDashboardPersistenceManager.SECTION_TYPE_QUERY, (counter++).ToString());
            }

            if (queriesUpdated)
            {
                //Update collection properties
                if (!added)
                    unode.Clear();

                // Both "id" and "order" carry the 1-based position in the model; two queries give
                // ids "1" and "2".
                int queryId = 1;
                foreach (QuerySectionInput input in model.Queries)
                {
                    UserPreference cn = new UserPreference("query");
                    cn.Put("id", queryId.ToString());
                    cn.Put("itemId", input.QueryItemId);
                    cn.Put("name", input.QueryDescription);
                    cn.Put("repository", input.RepositoryUri);
                    cn.Put("projectAreaUUID", input.ProjectAreaUUID);
                    cn.Put("order", queryId.ToString());
                   
                    queryId++;
                    unode.AddChildPreference(cn);
                }
            }
            //Update properties
            unode.Put("name", expander.Name);
            unode.Put("refreshInterval", model.RefreshInterval.ToString());
            unode.Put("priority", expander.Priority.ToString());
            // Written from a bool, so it reads "True" or "False", which the load step compares
            // case-insensitively.
            unode.Put("visibility", expander.SectionVisible.ToString());

            // Stored as text and read back on load through GetGroupbyType and GetShowAsType, which
            // accept only integer text.
            unode.Put("groupby", view.GetGroupByKey().ToString());
            unode.Put("showAs", view.GetShowAsKey().ToString());

            // A node found in the store only triggers a save of the preferences; a newly created
            // one is either placed in the cache or added, depending on persisted.
            if (added)
            {
                if (persisted)
                {
                    //Section already persisted. So update in cache, else it will get overwritten
                    persistance.UpdatePreferenceInCache(expander, unode);
                }
                else
                {
                    //Section added
                    persistance.AddPreference(expander, unode);
                }
            }
            else
            {
                //Section updated
                persistance.UpdatePreferences();
            }
        }

        #endregion
    }
}
