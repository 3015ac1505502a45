/*
 * Names three node kinds for a sandbox history tree.
 */
namespace com.ibm.team.scm.ui.teamartifact.sandbox
{
    public enum SandboxHistoryTreeItemType
    {
        SANDBOX_HISTORY_ROOT_FOLDER,
        SANDBOX_HISTORY_FOLDER,
        SANDBOX_HISTORY_ITEM,
        
    }
}
