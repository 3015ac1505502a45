using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.client.rest.parameters
{
    /// <summary>
    /// Marks the parameters of a file system REST call whose values the service checks before it
    /// runs the call. They are sent as any other parameter wrapper is.
    /// </summary>
    public interface IValidatingParameterWrapper : IParameterWrapper
    {
    }
}
