using com.ibm.team.process.common;
using System;

namespace com.ibm.team.scm.ui.usercontrols.workspacepermission
{

    /// <summary>
    /// Display entry for a project area in a list box: its display name, a fixed project area icon
    /// and the working copy it came from.
    /// </summary>
    public class ListBox_ProjectAreaDetailItem
    {
        string name;
        public string Name
        {
            get { return name; }
            private set { name = value; }
        }

        Uri icon;
        public Uri Icon
        {
            get { return icon; }
            private set { icon = value; }
        }

        ProjectAreaWorkingCopy handle;
        public ProjectAreaWorkingCopy Handle
        {
            get { return handle; }
            private set { handle = value; }
        }

        /// <summary>
        /// The handle must not be null, because DisplayName is read from it; the private setters
        /// fix all three values at construction.
        /// </summary>
        public ListBox_ProjectAreaDetailItem(ProjectAreaWorkingCopy handle)
        {
            Name = handle.DisplayName;
            Icon = SCMImageCollection.GetImageUri("projectarea_obj.gif");
            Handle = handle;
        }
    }
}
