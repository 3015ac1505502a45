/*
 * Parameter object selecting iterations by uuid, optionally including archived ones.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsGetIterations : IParameterWrapper
    {
        public string uuid;
        public bool includeArchived;
    }
}
