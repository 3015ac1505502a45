/*
 * Maps sandbox history tree node types to icon URIs from the SCM image collection. Root-folder and
 * folder nodes share the history icon, while item nodes and any other value get the sandbox icon.
 * The string overload passes a given icon file name straight to the collection.
 */
namespace com.ibm.team.filesystem.ui.sandboxexplorer.teamartifact
{
    using System;
    using com.ibm.team.scm.ui;
    
    public class SandboxHistoryTreeItemUtil
    {
        public static Uri GetIconUri(SandboxHistoryTreeItemType type){
            string iconName;
            switch (type) {
                case SandboxHistoryTreeItemType.SANDBOX_HISTORY_ROOT_FOLDER:
                case SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER:
                    iconName = "sandbox-history_obj.gif";
                    break;
                case SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM:
                    iconName = "sandbox_obj.gif";
                    break;
                default:
                    iconName = "sandbox_obj.gif";
                    break;
            }
            return SCMImageCollection.GetImageUri(iconName);
        }
        public static Uri GetIconUri(string iconName) {
            return SCMImageCollection.GetImageUri(iconName);
        }
    }
}
