/*
 * Carries a plan identifier with name, plan type, owner and iteration strings, all public fields.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
  public class PlanModifyParams : IParameterWrapper
  {
    public string planId;
    public string name;
    public string planTypeId;
    public string ownerId;
    public string iterationId;
  }
}
