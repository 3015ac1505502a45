/*
 * Parameter object for a contributor search; page number and size are nullable and may stay null,
 * unlike the three hide flags, which default to false.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsGetContributors : IParameterWrapper
    {        
        public string searchTerm;
        public string searchField;
        public int? pageNum;
        public int? pageSize;
        public bool hideAdminGuest;
        public bool hideUnassigned;
        public bool hideArchivedUsers;
        public string filterOutUsers;
    }
}
