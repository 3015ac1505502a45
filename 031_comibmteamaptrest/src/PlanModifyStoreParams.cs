/*
 * Pairs a plan identifier and a plan mode identifier with a store string in one wrapper.
 */
using System;

using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
    public class PlanModifyStoreParams: IParameterWrapper
    {
        public String planId;
        public String store;
        public String planModeId;
    }
}
