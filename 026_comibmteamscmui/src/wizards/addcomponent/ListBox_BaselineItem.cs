/*
 * Wraps a baseline DTO as a list box entry whose label joins the baseline name with its formatted
 * creation date.
 */
namespace com.ibm.team.scm.ui.wizards.addcomponent
{
    using System;
    using com.ibm.team.foundation.ui.labels;
    using com.ibm.team.filesystem.rest.client.core;

    public class ListBox_BaselineItem
    {
        private String name;
        private BaselineDTO handle;

        public ListBox_BaselineItem(BaselineDTO handle)
        {
            this.handle = handle;
            String creationDateString = DateLabelProvider.GetDateLabelFromTimeStamp(handle.CreationDate);
            // The label is built once, here. For example, a baseline named B1 gives "B1 (" plus
            // its date label plus ")". Setting Handle later does not rebuild Name.
            this.name = String.Format("{0} ({1})", handle.Name, creationDateString);
        }

        public String Name
        {
            get { return name; }
        }

        public BaselineDTO Handle
        {
            get { return this.handle; }
            set { this.handle = value; }
        }
    }
}
