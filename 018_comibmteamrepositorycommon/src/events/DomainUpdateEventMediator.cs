using System;

namespace com.ibm.team.repository.common.events
{
    /// <summary>
    /// A domain (an area of the client such as "SCM") that was added to or removed from the views.
    /// </summary>
    public class DomainUpdateEventArgs : EventArgs
    {
        public readonly string domainName;

        public DomainUpdateEventArgs(string domainName)
        {
            this.domainName = domainName;
        }
    }

    /// <summary>
    /// The process-wide mediator of domain updates: the views and the parts that contribute to them
    /// listen here for domains that come and go.
    /// </summary>
    public class DomainUpdateEventMediator
    {
        private static readonly DomainUpdateEventMediator instance = new DomainUpdateEventMediator();

        public static DomainUpdateEventMediator DefaultInstance
        {
            get { return instance; }
        }

        public event EventHandler<DomainUpdateEventArgs> DomainAdded;
        public event EventHandler<DomainUpdateEventArgs> DomainRemoved;
    }
}
