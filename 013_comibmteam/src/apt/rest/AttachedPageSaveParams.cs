/*
 * Same identifiers as AttachedPageParams plus a wikiSource string, all public fields.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
  public class AttachedPageSaveParams : IParameterWrapper
  {
    public string projectAreaId;
    public string planId;
    public string pageId;
    public string wikiSource;
  }
}
