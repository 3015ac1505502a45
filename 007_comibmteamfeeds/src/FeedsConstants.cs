/*
 * Holds the shared string keys, command names, icon file names, namespace URIs, custom tag names
 * and colours used across the feeds code. Some are compile-time constants, some are static
 * readonly, and some are plain static fields that can be reassigned at runtime. The static fields
 * are initialized in the order they appear in the file, and the derived tag names and resource
 * titles depend on that order.
 */
using System;
using com.ibm.team.feeds.resources;

namespace com.ibm.team.feeds {
    public class FeedsConstants {
        /// <summary>
        /// Holds the same text as PROVIDER_NAME; both name the query parameter that selects a feed
        /// provider.
        /// </summary>
        public const String QUERY_FEED_PROVIDER = "provider";

        /// <summary>
        /// Command names for the feed view's actions.
        /// </summary>
        public const String NEW_TEAM_EVENT_SUBSCRIPTION = "NewTeamEventSubscription";
        public const String REFRESH = "Refresh";
        public const String OPEN = "Open";
        public const String DELETE = "Delete";
        public const String MARK_READ = "MarkRead";
        public const String PROPERTIES = "Properties";
        public const String NEW_FEED_SUBSCRIPTION = "NewFeedSubscription";

        public const String PROCESS_NAMESPACE_URI = "com.ibm.team.process";

        public const String FEED_EXTENSION_ITEMID = "itemId";

        /// <summary>
        /// Event category for messages addressed to the current user; the three connector
        /// categories below follow the same dotted form.
        /// </summary>
        public const String MESSAGE_EVENT_CATEGORY = "com.ibm.team.feeds.messagesAtMe";
        /// <summary>
        /// These three are instance fields, not static ones, so reading them needs a FeedsConstants
        /// object.
        /// </summary>
        public readonly String CATEGORY_WORKITEM = "";
        public readonly String CATEGORY_BUILD = "";
        public readonly String CATEGORY_CHANGESET = "";

        public const String EVENT_CONNECTOR_INFO = "com.ibm.team.interop.event.info";
        public const String EVENT_CONNECTOR_ERROR = "com.ibm.team.interop.event.error";
        public const String EVENT_CONNECTOR_SUCCESS = "com.ibm.team.interop.event.success";

        public const String CUSTOM_TAG_RESOURCE_URL = "resourceURL";

        /// <summary>
        /// Holds the same URI as DEFAULT_EXTENSION_NAMESPACE_URI below.
        /// </summary>
        public const String NS_URI = "http://www.ibm.com/jazz/0.1.0/syndication";

        /// <summary>
        /// Image file names; the label provider resolves names like these through FeedImagePool.
        /// </summary>
        public static readonly String WORKITEM_ICON = "workitem.gif";
        public static readonly String BUILD_ICON = "build_result.gif";
        public static readonly String STREAM_ICON = "stream.gif";
        public static readonly String COMPONENT_ICON = "component.gif";
        public static readonly String CHANGE_EXPLORER_ICON = "compchange_obj.gif";
        public static readonly String BASELINE_ICON = "baseline.gif";
        public static readonly String NEWS_ICON = "news.gif";
        public static readonly String BLANK_ICON = "blank.gif";
        public static readonly String BLANK_OVER_ICON = "blank_ov.gif";
        public static readonly String ERROR_ICON = "error_co.gif";
        public static readonly String PROGRESS_ICON = "progress.gif";
        public static readonly String READ_NEWSITEM_ICON = "feeditem_read.gif";
        public static readonly String UNREAD_NEWSITEM_ICON = "feeditem_unread.gif";
        public static readonly String FEED_TITLE_ICON = "feeds_title_obj.gif";
        public static readonly String PA_CREATED = "create_pa_co.gif";
        public static readonly String TA_CREATED = "create_ta_co.gif";
        public static readonly String APPR_GENERIC = "appr_generic.gif";
        public static readonly String FEED_SERVICE_NAME = "com.ibm.team.repository.common.internal.IFeedService";
        /// <summary>
        /// URI_PARAMETER_SEPARATOR starts the query part of a feed URI, and PARAMETER_SEPARATOR
        /// joins the parameters within it.
        /// </summary>
        public static readonly String URI_PARAMETER_SEPARATOR = "?";
        public static readonly String URI_SEPARATOR = "/";

        public static readonly String PARAMETER_SEPARATOR = "&";

        /// <summary>
        /// Provider values that go with the "provider" parameter key to choose what kind of feed is
        /// requested.
        /// </summary>
        public static readonly String PROVIDER_BUILD = "build";
        public static readonly String PROVIDER_CONTRIBUTOR = "usermodified";
        public static readonly String PROVIDER_WORKITEM = "WorkItem";
        public static readonly String PROVIDER_SCM = "scmUserHistory";
        public static readonly String PROVIDER_TEAM = "team";

        /// <summary>
        /// Parameter names used in feed URIs. TEAM_AREA_NAME and TEAM_AREA_ID hold the same text.
        /// </summary>
        public static readonly String PROVIDER_NAME = "provider";
        public static readonly String ITEM_TYPE_NAME = "itemType";
        public static readonly String PROJECT_AREA_NAME = "project_area";
        public static readonly String PROJECT_AREA_ID = "project_area_id";
        public static readonly String TEAM_NAME = "team";
        public static readonly String TEAM_AREA_NAME = "team_area";
        public static readonly String TEAM_AREA_ID = "team_area";
        public static readonly String USER_NAME = "user";
        public static readonly String SERVICE = "service";
        /// <summary>
        /// Placeholder for the current user, identical to USER_VARIABLE.
        /// </summary>
        public static readonly String USER_PARAMETER = "{$user}";

        /// <summary>
        /// Colours and font for the feed view's title drawing.
        /// </summary>
        public static readonly System.Drawing.Color TITLE_COLOR = System.Drawing.Color.RoyalBlue;
        public static readonly System.Drawing.Color OUTLINE_COLOR = System.Drawing.Color.LightGray;
        public static readonly System.Drawing.Color GRADIENT_COLOR = System.Drawing.Color.LightBlue;
        public static readonly System.Drawing.Color SIDEBAR_COLOR = System.Drawing.Color.Black;
        public static readonly String TITLE_FONT = "Tahoma";

        /// <summary>
        /// Everything from here on is a mutable static field, so any code can change these values
        /// at runtime.
        /// </summary>
        public static String SYSTEM_FEED_CATEGORY = "com.ibm.team.feed.core.SystemFeed";

        public static String FEED_EXTENSION_NAMESPACE_URI = "http://www.ibm.com/team/Feed";
        public static String FEED_EXTENSION_PREFIX = "team.feed";

        public static String DEFAULT_EXTENSION_NAMESPACE_URI = "http://www.ibm.com/jazz/0.1.0/syndication";
        public static String DEFAULT_EXTENSION_PREFIX = "syndication";

        // constants for subject relations and categorization
        public static String SUBJREL_UNKNOWN = "unknown";
        public static String SUBJREL_CREATOR = "creator";
        public static String SUBJREL_OWNER = "owner";
        public static String SUBJREL_SUBSCRIBER = "subscriber";
        public static String SUBJREL_MODIFIER = "modifier";
        public static String SUBJREL_CONSUMER = "consumer";
        public static String SUBJREL_CONTRIBUTOR = "contributor";

        // custom tag constants
        public static String CUSTOM_TAG_CREATOR = SUBJREL_CREATOR;
        public static String CUSTOM_TAG_OWNER = SUBJREL_OWNER;
        public static String CUSTOM_TAG_MODIFIER = SUBJREL_MODIFIER;
        /// <summary>
        /// Indexed tags are built by appending an index to the "consumer_" or "subscriber_" prefix,
        /// and the matching "_count" tag holds how many there are.
        /// </summary>
        public static String CUSTOM_TAG_CONSUMER_INDEXED = SUBJREL_CONSUMER + "_";
        public static String CUSTOM_TAG_CONSUMER_COUNT = SUBJREL_CONSUMER + "_count";
        public static String CUSTOM_TAG_SUBSCRIBER_INDEXED = SUBJREL_SUBSCRIBER + "_";
        public static String CUSTOM_TAG_SUBSCRIBER_COUNT = SUBJREL_SUBSCRIBER + "_count";
        //miscellaneous
        public static String CUSTOM_TAG_WORKSPACE = "Workspace";
        public static String CUSTOM_TAG_ITEM_ID = "itemId";
        public static String CUSTOM_TAG_COMPONENT = "Component";
        /// <summary>
        /// The severity tag and its five allowed values.
        /// </summary>
        public static String CUSTOM_TAG_SEVERITY = "severity";
        public static String SEVERITY_MINOR = "minor";
        public static String SEVERITY_NORMAL = "normal";
        public static String SEVERITY_MAJOR = "major";
        public static String SEVERITY_CRITICAL = "critical";
        public static String SEVERITY_BLOCKER = "blocker";

        /// <summary>
        /// Tag names in the default extension namespace. CUSTOM_TAG_DEFAULT_ITEMID holds the same
        /// text as CUSTOM_TAG_ITEM_ID and FEED_EXTENSION_ITEMID.
        /// </summary>
        public static String CUSTOM_TAG_DEFAULT_REPOSITORY_URL = "repositoryURL";
        public static String CUSTOM_TAG_DEFAULT_TYPE_NAMESPACE = "typeNamespace";
        public static String CUSTOM_TAG_DEFAULT_TYPE_NAME = "typeName";
        public static String CUSTOM_TAG_DEFAULT_ITEMID = "itemId";
        public static String CUSTOM_TAG_DEFAULT_TAG_STATEID = "stateId";
        public static String CUSTOM_TAG_DEFAULT_REFTYPES = "reference_types";

        public static String USER_VARIABLE = "{$user}";
        public static String DEFAULT_ENCODING = "utf-8";

        /// <summary>
        /// Read from the resource class when FeedsConstants is first initialized, so these titles
        /// keep the culture that was active at that moment.
        /// </summary>
        public static String DEAFULT_BUILD_FEED_TITLE = FeedsResources.Title_Build_Feed;
        public static String DEFAULT_WORKITEM_FEED_TITLE = FeedsResources.Title_Workitem_Feed;
    }
}
