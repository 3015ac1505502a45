/*
 * Wraps a baseline set working copy as a list box entry labelled with the set's name.
 */
namespace com.ibm.team.scm.ui.wizards.addcomponent
{
    using System;
    using com.ibm.team.scm.common;

    public class ListBox_BaselineSetItem
    {
        private String name;
        private BaselineSetWorkingCopy handle;

        public ListBox_BaselineSetItem(BaselineSetWorkingCopy handle)
        {
            this.handle = handle;
            this.name = handle.Name;
        }

        public String Name
        {
            get { return name; }
        }

        public BaselineSetWorkingCopy Handle
        {
            get { return this.handle; }
            // Setting Handle leaves Name as it was taken from the original baseline set when the
            // entry was constructed.
            set { this.handle = value; }
        }
    }
}
