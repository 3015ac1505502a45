using System;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.foundation.core.operationrunner
{
    /// <summary>
    /// A viewer that shows nothing, for operations that run in the background. An exception that no
    /// completion callback took is only traced.
    /// </summary>
    public class HiddenProgressViewer : IProgressViewer
    {
        public void Show(bool blocking, EventHandler cancelHandler)
        {
        }

        public void Start()
        {
        }

        public void ProgressChanged(double progress, String task, String subTask)
        {
        }

        public void Finish(bool cancelled)
        {
        }

        public void ShowUnhandledException(String exceptionMessage, Exception e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Unhandled exception in background operation: " + exceptionMessage + " " + e);
        }
    }
}
