namespace com.ibm.team.feeds.utils
{
    /// <summary>
    /// Kinds of feed the viewer distinguishes. UNKNOWN covers a feed matching none of the others.
    /// </summary>
    public enum FeedTypes
    {
        BUILD,
        WORKTIEM,
        TEAM,
        UNKNOWN
    }
}
