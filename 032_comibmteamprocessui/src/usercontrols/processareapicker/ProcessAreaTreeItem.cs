/*
 * Tree node for the process area picker that records whether it stands for a project area, a team
 * area or a contributor. It picks its icon from that kind through ProcessAreaTreeItemUtil while
 * calling the TreeItem base constructor.
 */
using System;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.common;

namespace com.ibm.team.process.ui.usercontrols.processareapicker
{
    /// <summary>
    /// Data Model for TreeView in the ProcessAreaPicker
    /// </summary>
    public class ProcessAreaTreeItem : TreeItem
    {
        private ProcessAreaTreeItemType type;

        /// <summary>
        /// Creates a node with a null parent.
        /// </summary>
        public ProcessAreaTreeItem(string name, ProcessAreaTreeItemType type, object ohandle)
            : this(name, type, null, ohandle)
        {
        }

        /// <summary>
        /// The icon URI is resolved once here from the kind, before the base constructor runs.
        /// </summary>
        public ProcessAreaTreeItem(string strname, ProcessAreaTreeItemType treeItemType, TreeItem parent, object ohandle)
            : base(strname, (new ProcessAreaTreeItemUtil()).GetIconUri(treeItemType), parent, ohandle)
        {
            this.type = treeItemType;
        }

        public ProcessAreaTreeItemType Type
        {
            get { return type; }
        }
    }

    internal class ProcessAreaTreeItemUtil
    {
        public Uri GetIconUri(ProcessAreaTreeItemType type)
        {
            String strURI = String.Empty;

            // Kinds outside these three keep String.Empty, which is still passed on to
            // GetImageUri.
            switch (type)
            {
                case ProcessAreaTreeItemType.PROJECTAREA:
                    strURI = "projectarea_obj.gif";
                    break;
                case ProcessAreaTreeItemType.TEAMAREA:
                    strURI = "teamarea_obj.gif";
                    break;
                case ProcessAreaTreeItemType.CONTRIBUTOR:
                    strURI = "user_obj.gif";
                    break;
            }
            return ProcessImageCollection.GetImageUri(strURI);
        }
    }
}
