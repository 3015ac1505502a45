/*
 * Wraps a single string named jsonValue; nothing here parses or checks it.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.apt.rest
{
  public class GenericParams : IParameterWrapper
  {
    public string jsonValue;
  }
}
