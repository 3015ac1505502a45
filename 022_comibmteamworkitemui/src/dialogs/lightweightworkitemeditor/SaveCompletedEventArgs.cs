/*
 * Carries the `OperationReportDTO` returned by a save, read-only through `ReturnVal`.
 */
using com.ibm.team.workitem.rest.dto;

namespace com.ibm.team.workitem.ui.dialogs.lightweightworkitemeditor
{
    /// <summary>
    /// The report is set once in the constructor and never changes.
    /// </summary>
    public class SaveCompletedEventArgs
    {
        private readonly OperationReportDTO returnVal;

        public SaveCompletedEventArgs(OperationReportDTO returnVal)
        {
            this.returnVal = returnVal;
        }

        public OperationReportDTO ReturnVal
        {
            get
            {
                return returnVal;
            }
        }
    }
}
