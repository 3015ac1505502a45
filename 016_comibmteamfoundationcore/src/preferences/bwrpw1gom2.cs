/*
 * Declares a preference-specific exception and a shared static trace switch named RTCTraceLevel,
 * created once on first use of the class, whose level sets global tracing.
 */
namespace com.ibm.team.foundation.core.preferences {

    using System;
    using com.ibm.team.RTC.NET.diagnostic;

    class PreferenceException : com.ibm.team.foundation.core.exception.TeamFoundationException {

        public PreferenceException(String exceptionMessage) : base(exceptionMessage) { }
    }

    public class RTCDiagnostic {

        public static readonly System.Diagnostics.TraceSwitch GlobalTraceLevel = new System.Diagnostics.TraceSwitch("RTCTraceLevel", "Controls global trace level");

    }
}
