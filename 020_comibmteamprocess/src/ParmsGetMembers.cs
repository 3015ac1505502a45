/*
 * Holds an item ID string and a boolean flag as parameter fields.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process {    public class ParmsGetMembers : IParameterWrapper
    {        public string projectAreaItemId;
        public bool notInProject;
    }
}
