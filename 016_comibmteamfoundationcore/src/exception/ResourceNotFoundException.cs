using System;

namespace com.ibm.team.foundation.core.exception
{
    /// <summary>
    /// Exception to indicate that a resource (element/component) was not present in the repository.
    /// </summary>
    public sealed class ResourceNotFoundException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ResourceNotFoundException(String message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public ResourceNotFoundException(String message, Exception innerException) : base(message, innerException) { }
    }
}
