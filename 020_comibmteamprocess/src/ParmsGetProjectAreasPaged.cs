/*
 * Parameter object for paged project areas; page number and size are plain ints that default to
 * zero.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsGetProjectAreasPaged : IParameterWrapper
    {
        public int pageNum;
        public int pageSize;
        public string owningApplicationKey;
        public string nameFilter;
    }
}
