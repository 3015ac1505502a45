/*
 * Parameter wrapper that holds two public string arrays, one of file item ids and one of file item
 * state ids.
 */
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.service.resources;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.rest
{
    public class ParmsContentStatus : IParameterWrapper
    {
        public string[] fileItemId;
        public string[] fileItemStateId;
    }
}
