namespace com.ibm.team.feeds.utils
{
    /// <summary>
    /// Kinds of feed the viewer distinguishes. UNKNOWN covers a feed matching none of the others;
    /// CUSTOM is a feed whose part contributes its own label provider (e.g. work item queries).
    /// </summary>
    public enum FeedTypes
    {
        BUILD,
        WORKTIEM,
        TEAM,
        UNKNOWN,
        CUSTOM
    }
}
