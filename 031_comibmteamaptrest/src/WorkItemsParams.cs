/*
 * Names a project area and a plan plus an array of item identifiers.
 */
using System;

using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
    public class WorkItemsParams: IParameterWrapper
    {
        public String projectAreaId;
        public String planId;
        public String[] itemIds;
    }
}
