/*
 * A tree node for sandbox history. The node's icon comes from its item type, and it can change to
 * the current-sandbox icon. It also has an overlay image URI that notifies listeners when it
 * changes.
 */
using System;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.ui;
using System.Windows;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.teamartifact
{
    public class SandboxHistoryTreeItem : TreeItem
    {
        private Uri overlay1;

        public Uri Overlay1
        {
            get
            {
                return overlay1;
            }
            set
            {
                overlay1 = value;
                // Raising the change lets bindings pick up the new overlay.
                OnPropertyChanged("Overlay1");
            }
        }

        public SandboxHistoryTreeItemType Type { get; set; }

        /// <summary>
        /// The starting icon is derived from itemType before the constructor body runs.
        /// </summary>
        public SandboxHistoryTreeItem(string name, SandboxHistoryTreeItemType itemType, TreeItem parent, object ohandle)
            : base(name, SandboxHistoryTreeItemUtil.GetIconUri(itemType), parent, ohandle)
        {
            Type = itemType;
        } 

        public void SetCurrent()
        {
            // This replaces the icon from the type. Type itself is not changed.
            Icon = SCMImageCollection.GetImageUri(SCMImageCollection.CURRENT_SANDBOX_ICON);
        }
    }
}
