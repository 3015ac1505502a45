/*
 * Wraps an array of shared plan mode identifiers as a parameter object.
 */
using System;

using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
    public class PlanModeParams: IParameterWrapper
    {
        public String[] sharedPlanModeIds;
    }
}
