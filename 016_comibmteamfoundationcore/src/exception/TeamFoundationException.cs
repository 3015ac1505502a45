using System;

namespace com.ibm.team.foundation.core.exception
{
    /// <summary>
    /// Base of the exceptions that the foundation raises.
    /// </summary>
    public class TeamFoundationException : Exception
    {
        public TeamFoundationException(String message) : base(message) { }
    }
}
