/*
 * Defines two list box entry wrappers. One labels a component by its Name, and the other labels a
 * component working copy by its DisplayName.
 */
namespace com.ibm.team.scm.ui.wizards.addcomponent
{
    using System;
    using com.ibm.team.scm.common;
    using com.ibm.team.repository.common;

    public class ListBox_ComponentWithOwnerItem
    {
        private String name;
        private com.ibm.team.scm.Component handle;

        public ListBox_ComponentWithOwnerItem(com.ibm.team.scm.Component handle)
        {
            this.name = handle.Name;
            this.handle = handle;
        }

        public String Name
        {
            get { return name; }
        }

        public com.ibm.team.scm.Component Handle
        {
            get { return this.handle; }
            // Name is captured once in the constructor, so assigning a different component here
            // leaves the shown label unchanged.
            set { this.handle = value; }
        }
    }

    public class ListBox_ComponentDetailItem
    {
        private String name;
        private ComponentWorkingCopy handle;

        public ListBox_ComponentDetailItem(ComponentWorkingCopy handle)
        {
            // The label for this wrapper comes from DisplayName rather than Name, and like the
            // other wrapper it is not refreshed when Handle is set.
            this.name = handle.DisplayName;
            this.handle = handle;
        }

        public String Name
        {
            get { return name; }
        }

        public ComponentWorkingCopy Handle
        {
            get { return this.handle; }
            set { this.handle = value; }
        }
    }
}
