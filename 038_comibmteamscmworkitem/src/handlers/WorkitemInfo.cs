/*
 * Holds a work item id and a display label for a selection dialog; ToString returns the label, and
 * Icon always resolves to the same general work item image, whatever the id.
 */
using System;

namespace com.ibm.team.scm.workitem.handlers
{
    using com.ibm.team.workitem.ui.explorer.attributes;
    using com.ibm.team.workitem.ui.dialogs.workitemselection;
    using filesystemui = com.ibm.team.filesystem.ui;
    using com.ibm.team.foundation.ui.dialogs;

    public class WorkitemInfo : ICheckedSelectionDialogData
    {
        private readonly String label;
        public String ID { get; private set; }
        public Uri Icon { get { return filesystemui.Icons.GetImageUri("images\\wi_general.gif"); } }

        public WorkitemInfo(String id, String label)
        {
            this.ID = id;
            this.label = label;
        }

        public override string ToString()
        {
            return label;
        }
    }
}
