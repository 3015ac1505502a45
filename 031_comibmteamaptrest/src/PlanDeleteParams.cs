/*
 * Wraps a single plan identifier string as a parameter object.
 */
using System;

using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
    public class PlanDeleteParams: IParameterWrapper
    {
        public String planId;
    }
}
