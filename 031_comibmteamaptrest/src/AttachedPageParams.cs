/*
 * Holds project area, plan and page identifiers together as one parameter wrapper.
 */
using System;

using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
    public class AttachedPageParams: IParameterWrapper
    {
        public String projectAreaId;
        public String planId;
        public String pageId;
    }
}
