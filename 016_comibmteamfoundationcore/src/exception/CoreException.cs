using System;
using com.ibm.team.foundation.core.status;

namespace com.ibm.team.foundation.core.exception
{
    /// <summary>
    /// A failure described by a status (its severity and the message shown to the user), with the
    /// exception that caused it.
    /// </summary>
    public class CoreException : Exception
    {
        public CoreException(Status status, Exception cause)
            : base(status.Message, cause)
        {
            Status = status;
        }

        public Status Status { get; private set; }
    }
}
