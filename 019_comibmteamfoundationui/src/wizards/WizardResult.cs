using System;

namespace com.ibm.team.foundation.ui.wizards
{
    /// <summary>
    /// How a wizard ended. Names that callers use for the same ending share its value.
    /// </summary>
    public enum WizardResult
    {
        None = 0,

        Finish = 1,
        FINISH = Finish,
        Finished = Finish,
        FINISHED = Finish,
        Completed = Finish,
        OK = Finish,
        Success = Finish,
        SUCCESS = Finish,

        Cancel = 2,
        CANCEL = Cancel,
        Canceled = Cancel,
        Cancelled = Cancel
    }

    /// <summary>
    /// The ending of a wizard with its data.
    /// </summary>
    public class WizardReturnEventArgs : EventArgs
    {
        public WizardReturnEventArgs(WizardResult result, object data)
        {
            Result = result;
            Data = data;
        }

        public WizardResult Result { get; private set; }

        public object Data { get; private set; }
    }

    public delegate void WizardReturnEventHandler(object sender, WizardReturnEventArgs e);

    /// <summary>
    /// What a WizardButtonPanel calls when its buttons are clicked.
    /// </summary>
    public interface IWizardNavigationHandler
    {
        void GoBack();

        void GoNext();

        void Finish();

        void Cancel();
    }
}
