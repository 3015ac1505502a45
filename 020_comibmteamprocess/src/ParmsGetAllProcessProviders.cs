/*
 * Parameter object holding only an owning application key for this lookup.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsGetAllProcessProviders : IParameterWrapper
    {
        public string owningApplicationKey;
    }
}
