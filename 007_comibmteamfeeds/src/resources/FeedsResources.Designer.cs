namespace com.ibm.team.feeds.resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class FeedsResources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal FeedsResources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("com.ibm.team.feeds.resources.FeedsResources", typeof(FeedsResources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Relation: {0}.
        /// </summary>
        public static string DefaultItemViewLabelProvider_RELATION {
            get {
                return ResourceManager.GetString("DefaultItemViewLabelProvider_RELATION", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Today.
        /// </summary>
        public static string HistoryItem_0 {
            get {
                return ResourceManager.GetString("HistoryItem_0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Yesterday.
        /// </summary>
        public static string HistoryItem_YESTERDAY {
            get {
                return ResourceManager.GetString("HistoryItem_YESTERDAY", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Earlier this week.
        /// </summary>
        public static string HistoryItem_EARLIER_THIS_WEEK {
            get {
                return ResourceManager.GetString("HistoryItem_EARLIER_THIS_WEEK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last week.
        /// </summary>
        public static string HistoryItem_LAST_WEEK {
            get {
                return ResourceManager.GetString("HistoryItem_LAST_WEEK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Earlier this month.
        /// </summary>
        public static string HistoryItem_EARLIER_THIS_MONTH {
            get {
                return ResourceManager.GetString("HistoryItem_EARLIER_THIS_MONTH", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last month.
        /// </summary>
        public static string HistoryItem_LAST_MONTH {
            get {
                return ResourceManager.GetString("HistoryItem_LAST_MONTH", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Earlier this year.
        /// </summary>
        public static string HistoryItem_EARLIER_THIS_YEAR {
            get {
                return ResourceManager.GetString("HistoryItem_EARLIER_THIS_YEAR", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last year.
        /// </summary>
        public static string HistoryItem_LAST_YEAR {
            get {
                return ResourceManager.GetString("HistoryItem_LAST_YEAR", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Before last year.
        /// </summary>
        public static string HistoryItem_BEFORE_LAST_YEAR {
            get {
                return ResourceManager.GetString("HistoryItem_BEFORE_LAST_YEAR", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown date.
        /// </summary>
        public static string HistoryItem_UNKNOWN_DATE {
            get {
                return ResourceManager.GetString("HistoryItem_UNKNOWN_DATE", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading....
        /// </summary>
        public static string LoadManager_LOADING {
            get {
                return ResourceManager.GetString("LoadManager_LOADING", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to (no title).
        /// </summary>
        public static string LoadManager_NO_TITLE {
            get {
                return ResourceManager.GetString("LoadManager_NO_TITLE", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Summary.
        /// </summary>
        public static string SUMMARY {
            get {
                return ResourceManager.GetString("SUMMARY", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Build Events.
        /// </summary>
        public static string Title_Build_Feed {
            get {
                return ResourceManager.GetString("Title_Build_Feed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Project Area Events: {0}.
        /// </summary>
        public static string Title_ProjectArea_Feed {
            get {
                return ResourceManager.GetString("Title_ProjectArea_Feed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Source Control Events ({0}).
        /// </summary>
        public static string Title_Scm_Feed {
            get {
                return ResourceManager.GetString("Title_Scm_Feed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Team Area Events: {0}.
        /// </summary>
        public static string Title_TeamArea_Feed {
            get {
                return ResourceManager.GetString("Title_TeamArea_Feed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Work Item Events.
        /// </summary>
        public static string Title_Workitem_Feed {
            get {
                return ResourceManager.GetString("Title_Workitem_Feed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Feeds.
        /// </summary>
        public static string ToolWindowTitle {
            get {
                return ResourceManager.GetString("ToolWindowTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Event alert.
        /// </summary>
        public static string TriggerName_EventAlert {
            get {
                return ResourceManager.GetString("TriggerName_EventAlert", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Highlight item.
        /// </summary>
        public static string TriggerName_HighlightItem {
            get {
                return ResourceManager.GetString("TriggerName_HighlightItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Feeds.
        /// </summary>
        public static string EventCategory_NewsEvents {
            get {
                return ResourceManager.GetString("EventCategory_NewsEvents", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Incoming news.
        /// </summary>
        public static string EventType_IncomingNews {
            get {
                return ResourceManager.GetString("EventType_IncomingNews", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete Feed.
        /// </summary>
        public static string Delete_Feed {
            get {
                return ResourceManager.GetString("Delete_Feed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to delete the feed '{0}'?.
        /// </summary>
        public static string Delete_Feed_Dialog_Box_Msg {
            get {
                return ResourceManager.GetString("Delete_Feed_Dialog_Box_Msg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Feeds.
        /// </summary>
        public static string Feed_Error_Dialog_Title {
            get {
                return ResourceManager.GetString("Feed_Error_Dialog_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The feed could not be created..
        /// </summary>
        public static string Feed_Creation_Error {
            get {
                return ResourceManager.GetString("Feed_Creation_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open Feed.
        /// </summary>
        public static string OpenFeed {
            get {
                return ResourceManager.GetString("OpenFeed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The feed could not be opened..
        /// </summary>
        public static string OpenFeedError {
            get {
                return ResourceManager.GetString("OpenFeedError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide read items.
        /// </summary>
        public static string Filter_UnreadItems {
            get {
                return ResourceManager.GetString("Filter_UnreadItems", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide items older than a day.
        /// </summary>
        public static string Filter_OldItems {
            get {
                return ResourceManager.GetString("Filter_OldItems", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide my own changes.
        /// </summary>
        public static string Filter_ModifiedByMe {
            get {
                return ResourceManager.GetString("Filter_ModifiedByMe", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New Feed Subscription.
        /// </summary>
        public static string NewFeedSubscription_Title {
            get {
                return ResourceManager.GetString("NewFeedSubscription_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Feed Properties.
        /// </summary>
        public static string FeedProperties_Title {
            get {
                return ResourceManager.GetString("FeedProperties_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Title:.
        /// </summary>
        public static string FeedProperties_FeedTitle {
            get {
                return ResourceManager.GetString("FeedProperties_FeedTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to URL:.
        /// </summary>
        public static string FeedProperties_Url {
            get {
                return ResourceManager.GetString("FeedProperties_Url", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update every (minutes):.
        /// </summary>
        public static string FeedProperties_UpdateInterval {
            get {
                return ResourceManager.GetString("FeedProperties_UpdateInterval", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load on startup.
        /// </summary>
        public static string FeedProperties_LoadOnStartup {
            get {
                return ResourceManager.GetString("FeedProperties_LoadOnStartup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Keep at most this many items:.
        /// </summary>
        public static string FeedProperties_LimitItems {
            get {
                return ResourceManager.GetString("FeedProperties_LimitItems", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Keep items for this many days:.
        /// </summary>
        public static string FeedProperties_LimitAge {
            get {
                return ResourceManager.GetString("FeedProperties_LimitAge", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enter whole numbers for the update interval and the limits..
        /// </summary>
        public static string FeedProperties_InvalidNumber {
            get {
                return ResourceManager.GetString("FeedProperties_InvalidNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Refresh.
        /// </summary>
        public static string FeedsView_Refresh {
            get {
                return ResourceManager.GetString("FeedsView_Refresh", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mark All Read.
        /// </summary>
        public static string FeedsView_MarkAllRead {
            get {
                return ResourceManager.GetString("FeedsView_MarkAllRead", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filters.
        /// </summary>
        public static string FeedsView_Filters {
            get {
                return ResourceManager.GetString("FeedsView_Filters", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search:.
        /// </summary>
        public static string FeedsView_Search {
            get {
                return ResourceManager.GetString("FeedsView_Search", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add Comment.
        /// </summary>
        public static string FeedsView_Comment {
            get {
                return ResourceManager.GetString("FeedsView_Comment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The repository {0} of the feed is not connected..
        /// </summary>
        public static string FeedCreator_NotConnected {
            get {
                return ResourceManager.GetString("FeedCreator_NotConnected", resourceCulture);
            }
        }
    }
}
