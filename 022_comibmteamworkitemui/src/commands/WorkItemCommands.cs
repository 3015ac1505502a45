/*
 * Defines one shared RoutedUICommand for each work item action: query management, stepping between
 * work items, creating and opening work items, clipboard copies, read state, current work, link
 * creation, export and plan display. Each one is exposed through a read-only static property.
 * Every command is built once, during type initialization, from a display text, a Name string and
 * this class as owner type. Most of the texts come from WorkItemUIResources. WPF command bindings
 * match a routed command by instance, so menus, buttons and handlers that use the same property
 * are tied together through these single shared objects.
 */
using System.Windows.Input;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.commands {
    /// <summary>
    /// The class holds no instance state and every member shown is static; besides grouping the
    /// commands, it is recorded as the OwnerType of each of them.
    /// </summary>
    public class WorkItemCommands  {

        /// <summary>
        /// The constructor arguments become the command's Text, Name and OwnerType. The resource
        /// text is read once, when the static fields initialize, so a later change to the resource
        /// culture does not alter Text. The Name is independent of the field and property names, as
        /// "NewQuery" here shows for CreateQuery.
        /// </summary>
        private static readonly RoutedUICommand createQuery = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_NEW_QUERY_ACTION_TOOLTIP, "NewQuery", typeof(WorkItemCommands));
        /// <summary>
        /// This Text is a fixed literal rather than a WorkItemUIResources string, so it does not
        /// vary with the resource culture as its neighbours do.
        /// </summary>
        private static readonly RoutedUICommand openQueryInEditor = new RoutedUICommand("Open Query In Editor", "OpenQueryInEditor", typeof(WorkItemCommands));
        private static readonly RoutedUICommand editQuery = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_EDIT_QUERY_ACTION_TOOLTIP, "EditQuery", typeof(WorkItemCommands));
        private static readonly RoutedUICommand deleteQuery = new RoutedUICommand(WorkItemUIResources.WorkItemFolder_Delete_QUERY_Menu, "DeleteQuery", typeof(WorkItemCommands));
        private static readonly RoutedUICommand runQuery = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_RUN_QUERY_ACTION_TOOLTIP, "RunQuery", typeof(WorkItemCommands));
        /// <summary>
        /// The Name given is "RerunQuery", while both the field and the RefreshQuery property use
        /// the word refresh.
        /// </summary>
        private static readonly RoutedUICommand refreshQuery = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_RERUN_QUERY_ACTION_TOOLTIP, "RerunQuery", typeof(WorkItemCommands));
        private static readonly RoutedUICommand cancelQuery = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_CANCEL_QUERY_ACTION_TOOLTIP, "CancelQuery", typeof(WorkItemCommands));

        private static readonly RoutedUICommand showWorkItems = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_SHOW_WORKITEM_ContextMenu, "ShowWorkItems", typeof(WorkItemCommands));
        private static readonly RoutedUICommand showNextWorkItem = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_SHOW_NEXT_ACTION_TOOLTIP, "ShowNextWorkItem", typeof(WorkItemCommands));
        private static readonly RoutedUICommand showPrevWorkItem = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_SHOW_PREV_ACTION_TOOLTIP, "ShowPrevWorkItem", typeof(WorkItemCommands));
        /// <summary>
        /// This command and createWorkIteminEditor below share the same Text, so they look alike in
        /// menus. They differ by Name ("CreateWorkItemInWebBrowser" here, "CreateWorkItem" there),
        /// and, being separate instances, by which command bindings handle them.
        /// </summary>
        private static readonly RoutedUICommand createWorkItem = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_CREATE_WORKITEM_ACTION_TOOLTIP, "CreateWorkItemInWebBrowser", typeof(WorkItemCommands));
        private static readonly RoutedUICommand openWorkItem = new RoutedUICommand(WorkItemUIResources.Open_in_Web_UI_Menu, "OpenWorkItem", typeof(WorkItemCommands));

        /// <summary>
        /// The Name "QuickEdit" differs from the QuickEditWorkItem property that exposes this
        /// command.
        /// </summary>
        private static readonly RoutedUICommand quickEditWorkItem = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_QUICK_EDIT_ACTION_TOOLTIP, "QuickEdit", typeof(WorkItemCommands));
       
        private static readonly RoutedUICommand subscribeToQueryFeed = new RoutedUICommand(WorkItemUIResources.SubscribeToQueryFeedTitle, "SubscribeToQueryFeed", typeof(WorkItemCommands));
        /// <summary>
        /// This command shares its Text with subscribeToQueryFeed but is a separate instance named
        /// "SubscribeToQueryPicker". It is exposed through the SubscribeToQueryFeedDialog property,
        /// not through a property named after the field.
        /// </summary>
        private static readonly RoutedUICommand subscribeToQueryPicker = new RoutedUICommand(WorkItemUIResources.SubscribeToQueryFeedTitle, "SubscribeToQueryPicker", typeof(WorkItemCommands));

        private static readonly RoutedUICommand createWorkIteminEditor = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_CREATE_WORKITEM_ACTION_TOOLTIP, "CreateWorkItem", typeof(WorkItemCommands));
        private static readonly RoutedUICommand createWorkItemfromTemplate = new RoutedUICommand(WorkItemUIResources.WorkItemTemplate_CreateWorkItem_Menu, "CreateWorkItemFromTemplate", typeof(WorkItemCommands));
        private static readonly RoutedUICommand openWorkIteminEditor = new RoutedUICommand(WorkItemUIResources.OpenWorkItem_Menu, "OpenWorkIteminEditor", typeof(WorkItemCommands));

        private static readonly RoutedUICommand copyWebURL = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_COPY_WEBURL_WORKITEM_MENUU, "CopyWorkItemWebURL", typeof(WorkItemCommands));
        private static readonly RoutedUICommand copyIDSummary = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_COPY_ID_SUMMARY_WORKITEM_MENUTMENU, "CopyWorkItemIDSummary", typeof(WorkItemCommands));
        private static readonly RoutedUICommand markAsRead = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_MARK_AS_READ_WORKITEM_CONTEXTMENU, "MarkAsRead", typeof(WorkItemCommands));
        private static readonly RoutedUICommand markAsUnRead = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_MARK_AS_UNREAD_WORKITEM_CONTEXTMENU, "MarkAsUnRead", typeof(WorkItemCommands));
        /// <summary>
        /// The Name here is "FindDuplicates", shorter than the field and property name.
        /// </summary>
        private static readonly RoutedUICommand findPotentialDuplicates = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_FIND_DUPLICATES_WORKITEM_CONTEXTMENU, "FindDuplicates", typeof(WorkItemCommands));
        /// <summary>
        /// The Name "RefreshQueries" is unrelated to the field and property names; it is also a
        /// different command from refreshQuery, whose Name is "RerunQuery".
        /// </summary>
        private static readonly RoutedUICommand refreshWorkItemTreeItem = new RoutedUICommand(WorkItemUIResources.WorkItemFolder_REFRESH_CONTEXTMENU, "RefreshQueries", typeof(WorkItemCommands));
        private static readonly RoutedUICommand columnsMenu = new RoutedUICommand(WorkItemUIResources.WorkItemExplorer_COLUMNS_MENU, "ColumnsMenu", typeof(WorkItemCommands));

        private static readonly RoutedUICommand startCurrentWork = new RoutedUICommand(WorkItemUIResources.CurrentWorkItem_SetCurrent, "StartCurrentWork", typeof(WorkItemCommands));
        private static readonly RoutedUICommand stopCurrentWork = new RoutedUICommand(WorkItemUIResources.CurrentWorkItem_RemoveCurrent, "StopCurrentWork", typeof(WorkItemCommands));
        private static readonly RoutedUICommand addBlocks = new RoutedUICommand(WorkItemUIResources.EditorLinksTab_AddBlocks, "AddBlocks", typeof(WorkItemCommands));
        private static readonly RoutedUICommand addDependsOn = new RoutedUICommand(WorkItemUIResources.EditorLinksTab_AddDepends, "AddDepends", typeof(WorkItemCommands));
        private static readonly RoutedUICommand makeDuplicateOf = new RoutedUICommand(WorkItemUIResources.EditorLinksTab_MakeDuplicate, "MakeDuplicate", typeof(WorkItemCommands));
        private static readonly RoutedUICommand addDuplicatedBy = new RoutedUICommand(WorkItemUIResources.EditorLinksTab_AddDuplicatedBy, "AddDuplicatedBy", typeof(WorkItemCommands));
        private static readonly RoutedUICommand addChildren = new RoutedUICommand(WorkItemUIResources.EditorLinksTab_AddChildren, "AddChildren", typeof(WorkItemCommands));
        /// <summary>
        /// The field and the AddParent property say add, while both the resource text and the Name
        /// "SetParent" say set.
        /// </summary>
        private static readonly RoutedUICommand addParent = new RoutedUICommand(WorkItemUIResources.EditorLinksTab_SetParent, "SetParent", typeof(WorkItemCommands));
        private static readonly RoutedUICommand addResolves = new RoutedUICommand(WorkItemUIResources.EditorLinksTab_AddResolves, "AddResolves", typeof(WorkItemCommands));
        private static readonly RoutedUICommand addResolvedBy = new RoutedUICommand(WorkItemUIResources.EditorLinksTab_AddResolvedBy, "AddResolvedBy", typeof(WorkItemCommands));
        private static readonly RoutedUICommand addSVNRevisions;

        private static readonly RoutedUICommand exportAsCSV = new RoutedUICommand(WorkItemUIResources.ExportWorkItemsAsCSV, "ExportAsCSV", typeof(WorkItemCommands));
        private static readonly RoutedUICommand exportAsHTML = new RoutedUICommand(WorkItemUIResources.ExportWorkItemsAsHTML, "ExportAsHTML", typeof(WorkItemCommands));

        private static readonly RoutedUICommand showWorkItemInPlan = new RoutedUICommand(WorkItemUIResources.Plan_ShowWorkItem_Menu, "ShowWorkItemInPlan", typeof(WorkItemCommands));

        /// <summary>The links tab's commands that add a link of a type to another application's resource or to a URL.</summary>
        private static readonly RoutedUICommand addRelatedArtifacts = new RoutedUICommand(WorkItemUIResources.AddRelatedArtifacts_Command, "AddRelatedArtifacts", typeof(WorkItemCommands));
        private static readonly RoutedUICommand addRelatedLink = new RoutedUICommand(WorkItemUIResources.AddRelatedLink_Command, "AddRelatedLink", typeof(WorkItemCommands));

        /// <summary>
        /// The Text comes from the DuplicateWorkItem resource, but this is a separate instance from
        /// makeDuplicateOf, so a binding for one never receives the other.
        /// </summary>
        private static readonly RoutedUICommand createWorkItemCopy = new RoutedUICommand(WorkItemUIResources.DuplicateWorkItem_ContextMenu, "CreateWorkItemCopy", typeof(WorkItemCommands));

        #region Properties

        /// <summary>
        /// Each property returns the same instance on every call. XAML and code-behind that refer
        /// to a property therefore share one command, and a CommandBinding for it reacts only to
        /// that instance.
        /// </summary>
        public static RoutedUICommand CreateQuery {
            get {
                return createQuery;
            }
        }

        public static RoutedUICommand OpenQueryInEditor {
            get {
                return openQueryInEditor;
            }
        }

        public static RoutedUICommand EditQuery {
            get {
                return editQuery;
            }
        }

        public static RoutedUICommand DeleteQuery {
            get {
                return deleteQuery;
            }
        }

        public static RoutedUICommand RunQuery {
            get {
                return runQuery;
            }
        }

        /// <summary>
        /// Returns the command whose Name is "RerunQuery".
        /// </summary>
        public static RoutedUICommand RefreshQuery {
            get {
                return refreshQuery;
            }
        }

        public static RoutedUICommand CancelQuery {
            get {
                return cancelQuery;
            }
        }
      
        public static RoutedUICommand ShowWorkItems {
            get {
                return showWorkItems;
            }
        }

        public static RoutedUICommand ShowNextWorkItem {
            get {
                return showNextWorkItem;
            }
        }

        public static RoutedUICommand ShowPrevWorkItem {
            get {
                return showPrevWorkItem;
            }
        }

        /// <summary>
        /// Returns the command named "CreateWorkItemInWebBrowser"; the one named "CreateWorkItem"
        /// is reached through CreateWorkIteminEditor.
        /// </summary>
        public static RoutedUICommand CreateWorkItem {
            get {
                return createWorkItem;
            }
        }
           
        /// <summary>
        /// Returns the command whose Name is "CreateWorkItem", although its Text matches that of
        /// the CreateWorkItem property.
        /// </summary>
        public static RoutedUICommand CreateWorkIteminEditor {
            get {
                return createWorkIteminEditor;
            }
        }

        public static RoutedUICommand CreateWorkItemfromTemplate
        {
            get
            {
                return createWorkItemfromTemplate;
            }
        }

        public static RoutedUICommand OpenWorkIteminEditor
        {
            get
            {
                return openWorkIteminEditor;
            }
        }
      
        public static RoutedUICommand OpenWorkItem {
            get {
                return openWorkItem;
            }
        }

        public static RoutedUICommand CopyWebURL {
            get {
                return copyWebURL;
            }
        }

        public static RoutedUICommand CopyIDSummary {
            get {
                return copyIDSummary;
            }
        }

        public static RoutedUICommand MarkAsRead {
            get {
                return markAsRead;
            }
        }
        /// <summary>
        /// Returns the command named "RefreshQueries", not the query rerun command exposed by
        /// RefreshQuery.
        /// </summary>
        public static RoutedUICommand RefreshWorkItemTreeItem {
            get {
                return refreshWorkItemTreeItem;
            }
        }

        public static RoutedUICommand QuickEditWorkItem {
            get {
                return quickEditWorkItem;
            }
        }

        public static RoutedUICommand ColumnsMenu {
            get {
                return columnsMenu;
            }
        }

        public static RoutedUICommand MarkAsUnRead {
            get {
                return markAsUnRead;
            }
        }

        /// <summary>
        /// Returns the command whose Name is "FindDuplicates".
        /// </summary>
        public static RoutedUICommand FindPotentialDuplicates {
            get {
                return findPotentialDuplicates;
            }
        }
               
        public static RoutedUICommand SubscribeToQueryFeed {
            get {
                return subscribeToQueryFeed;
            }
        }

        /// <summary>
        /// Backed by the subscribeToQueryPicker field, so its command's Name is
        /// "SubscribeToQueryPicker", and its Text is the same as that of SubscribeToQueryFeed.
        /// </summary>
        public static RoutedUICommand SubscribeToQueryFeedDialog {
            get {
                return subscribeToQueryPicker;
            }
        }

        public static RoutedUICommand StartCurrentWork {
            get {
                return startCurrentWork;
            }
        }

        public static RoutedUICommand StopCurrentWork {
            get {
                return stopCurrentWork;
            }
        }

        public static RoutedUICommand AddBlocks {
            get {
                return addBlocks;
            }
        }

        public static RoutedUICommand AddDependsOn {
            get {
                return addDependsOn;
            }
        }

        public static RoutedUICommand MakeDuplicateOf {
            get {
                return makeDuplicateOf;
            }
        }

        public static RoutedUICommand AddDuplicatedBy {
            get {
                return addDuplicatedBy;
            }
        }

        /// <summary>
        /// Returns the command named "SetParent".
        /// </summary>
        public static RoutedUICommand AddParent {
            get {
                return addParent;
            }
        }

        public static RoutedUICommand AddChildren {
            get {
                return addChildren;
            }
        }
        public static RoutedUICommand AddResolves {
            get {
                return addResolves;
            }
        }

        public static RoutedUICommand AddResolvedBy {
            get {
                return addResolvedBy;
            }
        }

        public static RoutedUICommand ExportAsCSV {
            get {
                return exportAsCSV;
            }
        }

        public static RoutedUICommand ExportAsHTML {
            get {
                return exportAsHTML;
            }
        }

        public static RoutedUICommand ShowWorkItemInPlan {
            get {
                return showWorkItemInPlan;
            }
        }

        /// <summary>
        /// Returns one of the two link commands described on their fields; AddRelatedLink below
        /// returns the other.
        /// </summary>
        public static RoutedUICommand AddRelatedArtifacts {
            get {
                return addRelatedArtifacts;
            }
        }

        public static RoutedUICommand AddRelatedLink {
            get {
                return addRelatedLink;
            }
        }

        public static RoutedUICommand CreateWorkItemCopy {
            get {
                return createWorkItemCopy;
            }
        }

        #endregion Properties
    }
}
