/*
 * Carries a project area identifier and a plan identifier as public strings.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
  public class PlannedWorkItemsParams : IParameterWrapper
  {
    public string projectAreaId;
    public string planId;
  }
}
