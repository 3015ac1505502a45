using System;

namespace com.ibm.team.foundation.ui.dialogs
{
    /// <summary>
    /// An item of a CheckedListSelectionDialog: shown with its icon and its ToString text.
    /// </summary>
    public interface ICheckedSelectionDialogData
    {
        Uri Icon { get; }
    }
}
