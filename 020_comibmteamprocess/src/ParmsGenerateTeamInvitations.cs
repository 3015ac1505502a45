/*
 * Parameter object for an invitation request: message text, a cc string, project and team area
 * uuids, and invitees in one string.
 */
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsGenerateTeamInvitations : IParameterWrapper
    {
        public string subject;
        public string message;
        public string cc;
        public string projectAreaUuid;
        public string teamAreaUuid;
        public string jsonInvitees;
    }
}
