/*
 * Parameter object naming a process area and an integer cap on members returned.
 */
using com.ibm.team.foundation.dtos;
using com.ibm.team.process;

namespace com.ibm.team.process.web
{
    public class ParmsProcessAreaWithLimits : IParameterWrapper
    {
        public string processAreaItemId;
        public int maxMembers;
    }
}
