/*
 * Holds a plan's name, type, owner and iteration, keyed by the plan identifier, plus a flag for
 * loading execution items.
 */
using System;

using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
    public class PlanModifyParams: IParameterWrapper
    {
        public String planId;
        public String name;
        public String planTypeId;
        public String ownerId;
        public String iterationId;
        /// <summary>
        /// As a bool field it is false unless a value is assigned.
        /// </summary>
        public bool alwaysLoadAllExecutionItems;
    }
}
