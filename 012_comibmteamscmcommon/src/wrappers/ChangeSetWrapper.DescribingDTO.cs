using com.ibm.team.repository.dtos;

namespace com.ibm.team.scm.common.wrappers
{
    /// <summary>The DTO the change set was read from, as for the other SCM wrappers.</summary>
    public partial class ChangeSetWrapper
    {
        /// <summary>
        /// The DTO the change set came from (a repository ChangeSetDTO, or the ChangeSetSyncDTO of
        /// a sandbox's pending changes); null when the wrapper was made otherwise.
        /// </summary>
        public Value DescribingDTO { get; set; }
    }
}
