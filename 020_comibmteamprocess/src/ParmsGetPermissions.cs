/*
 * Parameter object for a permission lookup, naming the process area, two integer contexts, a
 * context id, a role id and an owning application key.
 */
using com.ibm.team.foundation.dtos;


namespace com.ibm.team.process
{
    public class ParmsGetPermissions : IParameterWrapper
    {
        public string processAreaItemId;
        public int processAreaContext;
        public int context;
        public string contextId;
        public string roleId;
        public string owningApplicationKey;
    }
}
