/*
 * Parameter object selecting iteration types by process area id, integer context and archive flag.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsGetIterationTypes : IParameterWrapper
    {
        public string processAreaItemId;
        public int processAreaContext;
        public bool includeArchived;
    }
}
