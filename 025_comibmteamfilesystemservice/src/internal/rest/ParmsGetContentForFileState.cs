/*
 * Parameter wrapper selecting a file item and state; both line delimiter fields default to the
 * string CRLF unless the caller sets them.
 */
using com.ibm.team.filesystem.service.resources;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.service.@internal.rest
{
    public class ParmsGetContentForFileState : IParameterWrapper
    {
        public string itemId;
        public string stateId;
        public string platformLineDelimiter = "CRLF";
        public string lineDelimiter = "CRLF";
    }
}
