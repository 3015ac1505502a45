/*
 * Holds three string identifiers as public fields, with no behaviour of its own.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
  public class AttachedPageParams : IParameterWrapper
  {
    public string projectAreaId;
    public string planId;
    public string pageId;
  }
}
