using System;
using com.ibm.team.foundation.core.exception;

namespace com.ibm.team.filesystem.service.fsdaemon
{
    /// <summary>
    /// Raised when the SCM daemon of a sandbox cannot be found, started or stopped.
    /// </summary>
    public class FSDaemonConnectionException : TeamFoundationException
    {
        public FSDaemonConnectionException(String message) : base(message) { }
    }
}
