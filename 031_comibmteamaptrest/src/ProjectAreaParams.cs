/*
 * Wraps a single project area identifier as a parameter object.
 */
using System;

using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
    public class ProjectAreaParams: IParameterWrapper
    {
        public String projectAreaId;
    }
}
