/*
 * Parameter object for saving a process definition: item id, state id, name, summary and id, all
 * as strings.
 */
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsPostProcessDefinition : IParameterWrapper
    {
        public string itemId;
        public string stateId;
        public string name;
        public string summary;
        public string id;
    }
}
