/*
 * Parameter object for paged definitions; page number and size are nullable, the application key
 * is a string.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsGetProcessDefinitions : IParameterWrapper
    {
        public int? pageNum;
        public int? pageSize;
        public string owningApplicationKey;
    }
}
