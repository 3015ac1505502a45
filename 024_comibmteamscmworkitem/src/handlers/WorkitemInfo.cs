/*
 * Holds a work item's ID and label for a checked-selection dialog, showing the label as text and
 * one shared general work-item image as the icon.
 */
using System;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.filesystem.ui;

namespace com.ibm.team.scm.workitem.handlers {

    //
    // WorkitemInfo: model a workitem : ID, name, icon 
    //
    public class WorkitemInfo: ICheckedSelectionDialogData {

        public string ID { get; private set; }

        private readonly string label;

        public Uri Icon { get { return FilesystemImageCollection.GetImageUri("images\\wi_general.gif"); } }

        public WorkitemInfo(string id, string label) {
            this.ID = id;
            this.label = label;
        }

        /// <summary>
        /// The dialog text is the label exactly as passed to the constructor.
        /// </summary>
        public override string ToString() {
            return label;
        }
    }
}
