/*
 * Carries project area and plan identifiers plus an array of item identifiers.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
  public class WorkItemsParams : IParameterWrapper
  {
    public string projectAreaId;
    public string planId;
    public string[] itemIds;
  }
}
