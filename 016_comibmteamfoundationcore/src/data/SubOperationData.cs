using System;

namespace com.ibm.team.foundation.core.data
{
    /// <summary>
    /// One advice of an operation: what went wrong, why, and the data that a handler needs to
    /// act on it.
    /// </summary>
    public class SubOperationData : AdviseData
    {
        private readonly String repositoryURL;

        public SubOperationData(String repositoryURL)
        {
            this.repositoryURL = repositoryURL;
        }

        public override String RepositoryURL
        {
            get { return repositoryURL; }
        }

        /// <summary>
        /// Identifies the kind of advice.
        /// </summary>
        public String ID { get; set; }

        public Severity Severity { get; set; }

        public String Message { get; set; }

        public String Problem { get; set; }

        public String Reason { get; set; }

        /// <summary>
        /// Data for the handler of the advice, as XML.
        /// </summary>
        public String Data { get; set; }
    }
}
