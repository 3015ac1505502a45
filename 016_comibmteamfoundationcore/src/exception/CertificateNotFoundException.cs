using System;

namespace com.ibm.team.foundation.core.exception
{
    /// <summary>
    /// Thrown when a certificate could not be read.
    /// </summary>
    public class CertificateNotFoundException : Exception
    {
        /// <summary>
        /// Thrown for unreadable certificate files and stores; a lookup with no match returns null
        /// instead.
        /// </summary>
        public CertificateNotFoundException(string message) : base(message) { }
    }
}
