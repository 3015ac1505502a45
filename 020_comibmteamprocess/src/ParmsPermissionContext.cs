/*
 * Parameter object for a permission lookup; its PROJECT and TEAM constants equal the same-named
 * codes in IProcessRestServiceConsts.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsPermissionContext : IParameterWrapper
    {
        public const int PROJECT = 1;
        public const int TEAM = 2;

        public int context;
        public string processAreaItemId;
        public string owningApplicationKey;
    }
}
