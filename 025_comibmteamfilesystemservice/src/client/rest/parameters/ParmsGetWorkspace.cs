using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.client.rest.parameters
{
    /// <summary>
    /// Asks for the details of a repository workspace, with its flow targets when
    /// includeFlowTargets is set.
    /// </summary>
    public class ParmsGetWorkspace : IValidatingParameterWrapper
    {
        public ParmsWorkspace workspace;
        public bool includeFlowTargets;
    }
}
