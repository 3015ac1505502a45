/*
 * Parameter object holding only an owning application key for the deployment.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsPostPredefinedProcessDefinitions : IParameterWrapper
    {
        public string owningApplicationKey;
    }
}
