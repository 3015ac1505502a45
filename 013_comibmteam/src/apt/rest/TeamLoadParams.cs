/*
 * Carries a project area identifier and an array of plan identifiers.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
  public class TeamLoadParams : IParameterWrapper
  {
    public string projectAreaId;
    public string[] planIds;
  }
}
