/*
 * Carries one project area identifier string as its only public field.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
  public class ProjectAreaParams : IParameterWrapper
  {
    public string projectAreaId;
  }
}
