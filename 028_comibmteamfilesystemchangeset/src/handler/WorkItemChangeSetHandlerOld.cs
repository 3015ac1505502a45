/*
 * Empty class with a parameterless constructor and no other members.
 */
namespace com.ibm.team.filesystem.changeset.handler
{
    class WorkItemChangeSetHandlerOld
    {
        public WorkItemChangeSetHandlerOld()
        { 
        }
    }
}
