using System;
using System.Linq;

namespace com.ibm.team.workitem.ui.feeds
{
    /// <summary>
    /// Holds the identifiers shared with the feed framework; changing a value breaks matching with
    /// feeds and settings created earlier.
    /// </summary>
    public class WorkItemFeedConstants
    {
        /**
         * This custom tag can contain values that identify a feed object as being related
         * to work items. This means that the feed item can support inline comments.
         */
        public const String CUSTOM_TAG_WORKITEM_CATEGORY = "workitemCategory";
        
        /**
         * Id of predefined channel that monitors work item changes affecting the
         * user.
         */
        public const String PREDEFINED_FEED_MY_CHANGES = "com.ibm.team.workitem.feed.myChanges";

        /**
         * Id of predefined channel that monitors work item changes in the users teams.
         */
        public const String PREDEFINED_FEED_MY_TEAMS_CHANGES = "com.ibm.team.workitem.feed.myTeamsChanges";
        
        /**
         * Provider Id for workitem feeds
         */
        public const string WORKITEM_FEED_PROVIDER_ID = "workitem";
        
        /**
         * state extension key name for approvals, this value is use to colect the 
         * key value pair from state extensions
         */
        public const string APPROVAL_STATEEXTENSION_KEY = "com.ibm.team.workitem.approvalname";
        
        /**
         * approval feed category
         */
        public const string APPROVAL_FEED_CATEGORY = "com.ibm.team.feeds.approvalChange";
        
        /**
         * workitem feed category
         */
        public const string WORKITEM_FEED_CATEGORY = "com.ibm.team.feeds.workItemChange";
        
        /**
        * message at me feed category
        */
        public const string MESSAGE_AT_ME_EVENT_CATEGORY = "com.ibm.team.feeds.messagesAtMe";
        /// <summary>
        /// Extension key naming who caused a message-at-me event.
        /// </summary>
        public const string MESSAGES_AT_ME_EVENT_NOTIFICATION_MODIFIER_NAME_EXTENSIONKEY = "com.ibm.team.workitem.messagesAtMeEventModifierName";
        
        /// <summary>
        /// Categories registered with the feed manager as allowing inline comments when the filter
        /// provider is created; entries added later are not registered.
        /// </summary>
        public static string[] INLINE_COMMENT_CATEGORIES = new string[] { WORKITEM_FEED_CATEGORY };
        
        /// <summary>
        /// Plain concatenation with no separator, e.g. the my-changes id directly followed by the
        /// repository URL, giving one key per server.
        /// </summary>
        public static string GetMyChangesFeedKey(string repositoryUrl) {
            return PREDEFINED_FEED_MY_CHANGES + repositoryUrl;
        }
        
        //Singleton utility to access the constants
        public static WorkItemFeedConstants UTILITY = new WorkItemFeedConstants();
    }
}
