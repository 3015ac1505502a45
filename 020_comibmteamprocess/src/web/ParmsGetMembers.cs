/*
 * Parameter object for a paged member lookup in one process area, carrying a request token string.
 */
using com.ibm.team.foundation.dtos;
using com.ibm.team.process;

namespace com.ibm.team.process.web
{
    public class ParmsGetMembers : IParameterWrapper
    {
        public string processAreaItemId;
        public int pageNum;
        public int pageSize;
        public string requestToken;
    }

}
