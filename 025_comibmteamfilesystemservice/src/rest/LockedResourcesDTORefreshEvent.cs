/*
 * Refresh event with no payload fields; only its static TYPE string identifies the event kind.
 */
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.service.resources;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.service.rest
{
    public class LockedResourcesDTORefreshEvent : IParameterWrapper
    {
        public static string TYPE= "LockedResourcesDTORefresh" ;

    
    }
}
