/*
 * Callback contract for channel edits and channel status changes.
 */
namespace com.ibm.team.feeds
{
    public interface IChannelListener
    {
        void ChannelEdited(ChannelEventArgs chEvent);

        void ChannelStatusChanged(ChannelEventArgs chEvent);
    }
}
