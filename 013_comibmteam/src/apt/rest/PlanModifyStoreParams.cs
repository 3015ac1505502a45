/*
 * Carries a plan identifier, a store string and a plan mode identifier as public fields.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
  public class PlanModifyStoreParams : IParameterWrapper
  {
    public string planId;
    public string store;
    public string planModeId;
  }
}
