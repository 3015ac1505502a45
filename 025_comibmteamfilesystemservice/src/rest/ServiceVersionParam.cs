/*
 * Parameter wrapper pairing an interface id with the version the caller expects, both as strings.
 */
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.service.rest
{
    public class ServiceVersionParam : IParameterWrapper
    {
       public string interfaceId;
       public string expectedVersion;
    }
}
