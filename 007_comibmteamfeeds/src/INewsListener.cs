/*
 * Callback contract for news items being received, removed or changing state.
 */
namespace com.ibm.team.feeds
{
    public interface INewsListener
    {
        void newsReceived(NewsEvent chEvent);

        void newsRemoved(NewsEvent chEvent);

        void newsStateChanged(NewsEvent chEvent);
    }
}
