/*
 * Parameter object for a paged member search in one project area; page number and size are plain
 * ints that default to zero.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsGetMembersWithReadAccess : IParameterWrapper
    {
        public string projectAreaItemId;
        public string searchTerm;
        public string searchField;
        public int pageNum;
        public int pageSize;
    }
}
