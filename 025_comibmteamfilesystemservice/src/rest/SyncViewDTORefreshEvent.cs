/*
 * Refresh event with no payload fields; its static TYPE string alone names the event kind.
 */
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.service.resources;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.service.rest
{
    public class SyncViewDTORefreshEvent : IParameterWrapper
    {
        public static string TYPE= "SyncViewDTORefresh" ;

    
    }
}
