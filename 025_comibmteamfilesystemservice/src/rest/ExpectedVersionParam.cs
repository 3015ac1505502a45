/*
 * Validating parameter wrapper carrying an array of expected interface versions, one
 * ServiceVersionParam per entry.
 */
using com.ibm.team.filesystem.client.rest.parameters;

namespace com.ibm.team.filesystem.service.rest
{
    public class ExpectedVersionParam : IValidatingParameterWrapper
	{
       public ServiceVersionParam[] services;
       
       }
}
