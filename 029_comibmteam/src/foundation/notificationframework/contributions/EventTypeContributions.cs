/*
 * Holds no state or behavior; it defines only a parameterless constructor.
 */
namespace com.ibm.team.foundation.notificationframework.contributions
{
    class EventTypeContributions
    {
        public EventTypeContributions()
        {
        }
    }
}
