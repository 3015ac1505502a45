/*
 * Callback contract notified when channels are added or removed.
 */
namespace com.ibm.team.feeds
{
    public interface INewsManagerListener
    {
        void channelAdded(ChannelEventArgs chEvent);

        void channelRemoved(ChannelEventArgs chEvent);
    }
}
