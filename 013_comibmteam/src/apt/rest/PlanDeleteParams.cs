/*
 * Carries a plan identifier string as its only public field.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
  public class PlanDeleteParams : IParameterWrapper
  {
    public string planId;
  }
}
