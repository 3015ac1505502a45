/*
 * Enumerations for how changes are computed and for the kinds of item that appear in the pending
 * changes tree.
 */
namespace com.ibm.team.filesystem.ui
{
    public enum ComputeChanges
    {
        REMOTE, LOCAL_REMOTE, LOCAL, AUTOMATIC, DEFAULT
    };

    public enum TreeItemType
    {
        /// <summary>
        /// UNKNOWN is first, so it is the default value of an unset TreeItemType.
        /// </summary>
        UNKNOWN, 
        PENDING_PATCHES,PATCH,PATCH_FOLDER,CHANGE_PATCH,             
        WORKSPACE,COMPONENT,OUTGOING_BASELINE,INCOMING_BASELINE,
        UNRESOLVED,OUTGOING,INCOMING,SUSPENDED,
        OUTGOING_CHANGESET,INCOMING_CHANGESET, SUSPENDED_CHANGESET,
        UNRESOLVED_FOLDER,OUTGOING_FOLDER,INCOMING_FOLDER, SUSPENDED_FOLDER,
        LOCALCHANGE,CONFLICT,
        CHANGE_OUTGOING, CHANGE_INCOMING, CHANGE_SUSPENDED,
        WORKITEM,CHANGE_REQUEST,OUTGOING_GROUP_DIS          
    }

}
