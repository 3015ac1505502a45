/*
 * Records read marks per item, keyed by repository id and item id, with the item's modification
 * time given in ticks.
 */
namespace com.ibm.team.repository.common.readstate
{
    public interface IReadStateManager
    {
        void markRead(string repositoryId, string itemId, long modifiedTime_Ticks);
        void markUnread(string repositoryId, string itemId);
        bool isMarkedRead(string repositoryId, string itemId, long modifiedTime_Ticks);
        long getStoredTime(string repositoryId, string itemId);
        void dispose();
    }
}
