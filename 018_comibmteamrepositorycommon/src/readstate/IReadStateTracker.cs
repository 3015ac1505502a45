/*
 * Parameterless read and unread marking, acting on whatever target the implementation holds.
 */
namespace com.ibm.team.repository.common.readstate
{
    public interface IReadStateTracker
    {
        void markRead();
        void markUnread();
        bool isMarkedRead();
    }
}
