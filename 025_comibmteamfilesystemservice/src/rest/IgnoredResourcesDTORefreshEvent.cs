/*
 * Refresh event carrying an array of change roots; the static TYPE string names the event kind and
 * is not an instance field.
 */
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.service.resources;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.service.rest
{
    public class IgnoredResourcesDTORefreshEvent : IParameterWrapper
    {
        public string[] changeRoots;

        public static string TYPE = "IgnoredResourcesDTORefresh";

            
    }
}
