/*
 * Activity states a build engine can report, from inactive to busy.
 */
namespace com.ibm.team.build.client.wrappers
{
    public enum BuildEngineStatusType
    {
        INACTIVE,
        WARNING,
        IDLE,
        BUSY
    }
}
