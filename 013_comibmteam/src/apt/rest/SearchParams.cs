/*
 * Carries search settings as public fields; unset startIndex and maxResults read as 0, and both
 * flags as false.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
  public class SearchParams : IParameterWrapper
  {
    public string projectAreaId;
    public string keywords;
    public string relationshipType;
    public string relatedItemId;
    public bool currentOnly;
    public int startIndex;
    public int maxResults;
    public bool includeTeamLoad;
    public string token;
  }
}
