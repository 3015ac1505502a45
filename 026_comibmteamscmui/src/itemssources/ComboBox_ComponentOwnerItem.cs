/*
 * Wraps one OwnerData as a combo box entry that exposes a display name, the wrapped data and an
 * icon URI. The name and icon are computed once in the constructor, so a later change to the
 * OwnerData's Icon property is not reflected here.
 */
using System;

using com.ibm.team.filesystem.client;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui;

namespace com.ibm.team.scm.ui.itemssources
{
    /// <summary>
    /// Class serves as the source for items in the change management comboboxes.
    /// </summary>

    public class ComboBox_ComponentOwnerItem
    {

        private OwnerData handle;

        private string name;

        private Uri icon;

        public ComboBox_ComponentOwnerItem(OwnerData handle)
        {
            // Uses DisplayName, the accelerator-preserving form of the name, rather than the raw
            // Name.
            this.name = handle.DisplayName;
            this.handle = handle;
            // Converts the icon file name chosen by OwnerData into a URI through the image
            // collection.
            this.icon = SCMImageCollection.GetImageUri(handle.Icon);
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets the handle.
        /// </summary>
        /// <value>The handle.</value>
        public OwnerData Handle
        {
            get
            {
                return this.handle;
            }
        }

        public Uri Icon
        {
            get
            {
                return icon;
            }
        }
    }
}
