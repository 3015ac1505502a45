/*
 * Parameter object for listing project areas; its two archive flags are independent booleans, so
 * both may be set at once.
 */
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsGetAllProjectAreas : IParameterWrapper
    {
        public bool hideArchivedProjects;
        public bool onlyArchivedProjects;
        public string userId;
        public string owningApplicationKey;
        public string nameFilter;
    }
}
