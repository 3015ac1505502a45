using System;

namespace com.ibm.team.foundation.core.data
{
    /// <summary>
    /// A generic operation.
    /// </summary>
    public class GenericOperation : OperationData
    {
        /// <summary>
        /// The repoURL
        /// </summary>
        readonly string repoURL;
        /// <summary>
        /// The severity
        /// </summary>
        readonly Severity severity;
        /// <summary>
        /// The operation title.
        /// </summary>
        readonly string operationTitle;

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericOperation"/> class.
        /// </summary>
        /// <param name="repoURL">The repository URL.</param>
        /// <param name="severity">The severity.</param>
        /// <param name="operationTitle">The operation title.</param>
        public GenericOperation(String repoURL, Severity severity, String operationTitle)
        {
            // Stored as given with no null checks, so RepositoryURL and OperationTitle may be
            // null. The fields are readonly, so an operation never changes after construction.
            this.repoURL = repoURL;
            this.severity = severity;
            this.operationTitle = operationTitle;
        }

        /// <summary>
        /// Gets the repository URL.
        /// </summary>
        /// <value>The repository URL.</value>
        public override String RepositoryURL
        {
            get { return repoURL; }
        }

        /// <summary>
        /// Gets the severity.
        /// </summary>
        /// <value>The severity.</value>
        public override Severity Severity
        {
            get { return severity; }
        }

        /// <summary>
        /// Gets the title of the operation.
        /// </summary>
        /// <value>The operation title.</value>
        public override string OperationTitle
        {
            get { return operationTitle; }
        }
    }
}
