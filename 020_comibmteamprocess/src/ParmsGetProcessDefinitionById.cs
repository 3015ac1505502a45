/*
 * Parameter object holding only the definition id string to look up.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsGetProcessDefinitionById : IParameterWrapper
    {
        public string definitionId;
    }
}
