/*
 * Parameter object selecting development lines by uuid, optionally including archived ones.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsGetDevelopmentLines : IParameterWrapper
    {
        public string uuid;
        public bool includeArchived;
    }
}
