/*
 * Carries an array of shared plan mode identifiers; the array defaults to null, not empty.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
  public class PlanModeParams : IParameterWrapper
  {
    public string[] sharedPlanModeIds;
  }
}
