namespace com.ibm.team.feeds.resources
{
    /// <summary>
    /// The feeds strings that the command handlers and the team artifacts view show.
    /// </summary>
    public static class FeedsResourceProvider
    {
        public static string Delete_Feed { get { return FeedsResources.Delete_Feed; } }
        public static string Delete_Feed_Dialog_Box_Msg { get { return FeedsResources.Delete_Feed_Dialog_Box_Msg; } }
        public static string Feed_Error_Dialog_Title { get { return FeedsResources.Feed_Error_Dialog_Title; } }
        public static string Feed_Creation_Error { get { return FeedsResources.Feed_Creation_Error; } }
        public static string OpenFeed { get { return FeedsResources.OpenFeed; } }
        public static string OpenFeedError { get { return FeedsResources.OpenFeedError; } }
    }
}
