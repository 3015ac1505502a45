namespace com.ibm.team.feeds.view
{
    /// <summary>
    /// How a news item's HTML is rendered: embedded in a list of others (no page title of its
    /// own) or as a page of its own.
    /// </summary>
    public class PageInfo
    {
        public bool IsEmbeddeble { get; set; }
    }
}
