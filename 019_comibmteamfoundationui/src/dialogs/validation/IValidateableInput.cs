using System;

namespace com.ibm.team.foundation.ui.dialogs.validation
{
    /// <summary>
    /// A value that the user types and that is checked as it changes (the implementations tell
    /// the binding about errors through IDataErrorInfo, for the Value column).
    /// </summary>
    public interface IValidateableInput
    {
        String Value { get; set; }
    }
}
