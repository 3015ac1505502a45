using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.scm.common.wrappers
{
    /// <summary>
    /// Change sets as the pending changes and search views show them: read from a sync DTO,
    /// which the wrapper keeps as its describing DTO.
    /// </summary>
    public partial class ChangeSetWrapper
    {
        private Value describingDTO;

        public ChangeSetWrapper(ComponentWrapper componentWrapper, string changeSetId, string changeSetComment, string creatorId, Value describingDTO, WrapperContext context)
            : this(componentWrapper, changeSetId, changeSetComment, creatorId, null, null, null, context, null)
        {
            this.describingDTO = describingDTO;
        }

        public ChangeSetWrapper(string repositoryURL, string workspaceId, string componentId, string componentName, string changeSetId, string changeSetComment, string creatorId, Value describingDTO, WrapperContext context)
            : this(repositoryURL, workspaceId, componentId, componentName, changeSetId, changeSetComment, creatorId, null, null, null, context, null)
        {
            this.describingDTO = describingDTO;
        }

        /// <summary>
        /// The DTO the change set was read from, when it was made from one.
        /// </summary>
        public Value DescribingDTO
        {
            get { return describingDTO; }
        }
    }
}
