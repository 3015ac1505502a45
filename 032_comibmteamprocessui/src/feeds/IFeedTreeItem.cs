namespace com.ibm.team.process.ui.feeds
{
    /// <summary>
    /// Marks an item of the feeds in the team artifacts tree, which the tree shows with the feed
    /// template.
    /// </summary>
    public interface IFeedTreeItem
    {
    }
}
