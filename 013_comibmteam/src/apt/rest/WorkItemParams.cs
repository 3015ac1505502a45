/*
 * Carries one item identifier string as its only public field.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
  public class WorkItemParams : IParameterWrapper
  {
    public string itemId;
  }
}
