/*
 * Models one node of the sandbox explorer tree (a sandbox, folder or file) with an icon chosen
 * from its type, optional overlay and underlay images, and a full path. The constructors pass the
 * chosen icon to the TreeItem base, then copy the path from the wrapped item. The image and path
 * setters raise OnPropertyChanged, so views bound to the node update when its decorations change.
 */
using System;

using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.ui;

namespace com.ibm.team.filesystem.ui.sandboxexplorer
{
    class SandboxTreeItem : TreeItem
    {
        /// <summary>
        /// Unlike the other properties, setting Type raises no change notification and does not
        /// re-pick the icon, which the constructors hand to the base only once.
        /// </summary>
        public SandboxTreeItemType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public Uri Overlay1
        {
            get
            {
                return this.overlay1;
            }

            set
            {
                this.overlay1 = value;
                // The string passed must match the property name exactly, so renaming a property
                // means updating its literal here too.
                base.OnPropertyChanged("Overlay1");
            }
        }

        public Uri Overlay2
        {
            get
            {
                return this.overlay2;
            }

            set
            {
                this.overlay2 = value;
                base.OnPropertyChanged("Overlay2");
            }
        }

        public Uri Overlay3
        {
            get
            {
                return this.overlay3;
            }

            set
            {
                this.overlay3 = value;
                base.OnPropertyChanged("Overlay3");
            }
        }

        public Uri Overlay4
        {
            get
            {
                return this.overlay4;
            }

            set
            {
                this.overlay4 = value;
                base.OnPropertyChanged("Overlay4");
            }
        }

        public Uri Underlay
        {
            get
            {
                return this.underlay;
            }

            set
            {
                this.underlay = value;
                base.OnPropertyChanged("Underlay");
            }
        }

        public string FullName
        {
            get
            {
                return this.fullName;
            }
            set
            {
                this.fullName = value;
                base.OnPropertyChanged("FullName");
            }
        }
                
        /// <summary>
        /// With a null handle FullName stays null; otherwise it takes the wrapped item's path,
        /// which also raises a FullName notification during construction.
        /// </summary>
        public SandboxTreeItem(string strname, SandboxTreeItemType sandboxTreeItemType, TreeItem parent, SandboxItemWrapper handle) : base(strname, GetIcon(sandboxTreeItemType), parent, handle)
        {
            this.Type = sandboxTreeItemType;
            if (handle != null)
            {
                this.FullName = handle.Handle.FullName;
            }
        }

        public SandboxTreeItem(string name, SandboxTreeItemType sandboxTreeItemType, TreeItem parent, String decorator, SandboxItemWrapper handle)
            : base(name, GetIcon(sandboxTreeItemType), parent, decorator, handle)
        {
            this.Type = sandboxTreeItemType;
            if (handle != null)
            {
                this.FullName = handle.Handle.FullName;
            }
        }

        /// <summary>
        /// Static initializers run on first use of the type, before any constructor can call
        /// GetIcon, so these URIs are already set when the base constructor receives them.
        /// </summary>
        private static Uri folderIcon = SCMImageCollection.GetImageUri("folder_obj.gif");

        private static Uri fileIcon = SCMImageCollection.GetImageUri("file_obj.gif");

        private static Uri sandboxIcon = SCMImageCollection.GetImageUri("sandbox_obj.gif");

        private SandboxTreeItemType type;

        private Uri overlay1;

        private Uri overlay2;

        private Uri overlay3;

        private Uri overlay4;

        private Uri underlay;

        private string fullName;

        /// <summary>
        /// FILE maps to the file image and FOLDER to the folder image; every other value falls
        /// through to the sandbox image.
        /// </summary>
        public static Uri GetIcon(SandboxTreeItemType type)
        {
            if (type == SandboxTreeItemType.FILE)
            {
                return fileIcon;
            }

            if (type == SandboxTreeItemType.FOLDER)
            {
                return folderIcon;
            }

            return sandboxIcon;
        }

        
    }
}
