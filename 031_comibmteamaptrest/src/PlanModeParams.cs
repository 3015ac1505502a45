using System;

using com.ibm.team.foundation.dtos;
using com.ibm.team.foundation.rest;

namespace com.ibm.team.apt.rest
{
    /// <summary>
    /// Lists the shared plan mode ids a request asks for; may be null.
    /// </summary>
    public class PlanModeParams: IParameterWrapper
    {
        public String[] sharedPlanModeIds;
    }
}
