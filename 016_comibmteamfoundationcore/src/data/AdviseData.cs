using System;

namespace com.ibm.team.foundation.core.data
{
    /// <summary>
    /// Base class for data that belongs to a repository.
    /// </summary>
    public abstract class AdviseData
    {
        /// <summary>
        /// Gets the repository URL.
        /// </summary>
        public abstract String RepositoryURL { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdviseData"/> class.
        /// </summary>
        protected AdviseData() { }
    }
}
