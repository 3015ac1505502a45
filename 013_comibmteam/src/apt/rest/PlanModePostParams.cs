/*
 * Gathers plan mode settings as plain public fields; nothing checks or defaults them, so unset
 * strings and the three arrays stay null.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
  public class PlanModePostParams : IParameterWrapper
  {
    public string planId;
    public string sharedPlanModeId;
    public string id;
    public string name;
    public string viewModeId;
    public string groupProviderId;
    public string sortModeId;
    public string[] filterIds;
    public string barMode;
    public string[] columnIds;
    public string[] colors;
  }
}
