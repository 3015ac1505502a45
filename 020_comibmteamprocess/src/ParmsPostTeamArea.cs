/*
 * Parameter object for saving a team area, mirroring the project area fields but adding a
 * development line uuid and a parent process area string.
 */
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsPostTeamArea : IParameterWrapper
    {
        public string itemId;
        public string stateId;        
        public string name;
        public string summary;
        public string description;
        public string developmentLineUuid;
        public string jsonMembers;
        public string jsonAdmins;
        public string jsonRoles;
        /// <summary>
        /// The parent process area is passed as one string rather than a uuid field.
        /// </summary>
        public string jsonParentProcessArea;
        public string contentPath;
        public string[] jsonTeamConfigurationPermissions;
        public string[] jsonIterationTypePermissions;
        public string[] jsonIterationPermissions;
    }
}
