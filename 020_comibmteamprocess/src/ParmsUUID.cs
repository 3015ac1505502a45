/*
 * Parameter object holding a single uuid string, shared by several operations.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsUUID : IParameterWrapper
    {
        public string uuid;
    }
}
