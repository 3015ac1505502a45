/*
 * Marks a build property as unchanged, added, deleted or modified.
 */
namespace com.ibm.team.build.client.wrappers
{
    public enum BuildPropertyStatus
    {
        ORIGINAL,
        ADD,
        DELETE,
        MODIFY,
    }
}
