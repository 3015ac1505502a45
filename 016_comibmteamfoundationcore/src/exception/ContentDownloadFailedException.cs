using System;

namespace com.ibm.team.foundation.core.exception
{
    /// <summary>
    /// The content could not be downloaded
    /// </summary>
    public sealed class ContentDownloadFailedException : Exception
    {
        /// <summary>
        /// Creates a new instance of ContentDownloadFailedException.cs
        /// </summary>
        /// <param name="message">The message.</param>
        public ContentDownloadFailedException(String message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentDownloadFailedException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="e">The e.</param>
        public ContentDownloadFailedException(String message, Exception e) : base(message, e) {
        }
    }
}
