using System;

using com.ibm.team.foundation.dtos;
using com.ibm.team.foundation.rest;

namespace com.ibm.team.apt.rest
{
    /// <summary>
    /// Identifies the single plan a delete request targets.
    /// </summary>
    public class PlanDeleteParams: IParameterWrapper
    {
        public String planId;
    }
}
