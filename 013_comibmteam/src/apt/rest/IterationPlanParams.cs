/*
 * Carries project area, plan and initial page strings plus an edit flag that defaults to false.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
  public class IterationPlanParams : IParameterWrapper
  {
    public string projectAreaId;
    public string planId;
    public string initialPage;
    public bool edit;
  }
}
