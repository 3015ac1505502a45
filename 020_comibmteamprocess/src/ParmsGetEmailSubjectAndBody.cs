/*
 * Parameter object carrying a process area id and a repository URL.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsGetEmailSubjectAndBody : IParameterWrapper
    {
        public string processAreaId;

        public string repositoryUrl;
    }
}
