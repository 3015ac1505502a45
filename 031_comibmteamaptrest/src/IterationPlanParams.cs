/*
 * Groups project area and plan identifiers with the initial page, owner and iteration strings and
 * an edit flag.
 */
using System;

using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
    public class IterationPlanParams: IParameterWrapper
    {
        public String projectAreaId;
        public String planId;
        public String initialPage;
        /// <summary>
        /// As a bool field it is false unless a value is assigned.
        /// </summary>
        public bool edit;
        public String owner;
        public String iteration;
    }
}
