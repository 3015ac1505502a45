/*
 * Outcome states of a build definition; INVALID covers unrecognised status text.
 */
namespace com.ibm.team.build.client.wrappers
{
    public enum BuildDefinitionStatus
    {
        OK,
        WARNING,
        ERROR,
        INVALID,
    }

}
