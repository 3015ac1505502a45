/*
 * Parameter object for saving a project area: identity and text fields, members, admins, roles and
 * links as single strings, and timelines, iterations, permissions and read-access changes as
 * string arrays. Visibility is given by three separate booleans, so the type itself does not stop
 * more than one from being true.
 */
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    public class ParmsPostProjectArea : IParameterWrapper
    {
        public string itemId;

        public string stateId;

        public string name;

        public string summary;

        public string description;

        public string jsonMembers;

        public string jsonAdmins;

        public string jsonRoles;

        /// <summary>
        /// Timelines and iterations come as arrays of strings, while members, admins and roles
        /// above come as one string each.
        /// </summary>
        public string[] jsonTimelines;

        public string[] jsonIterations;

        public string jsonLinks;

        public string processUuid;

        public string processLocale;

        public bool publicVisible;

        public bool memberVisible;

        public bool specificUserVisible;

        public string contentPath;

        public string[] jsonProjectConfigurationPermissions;

        public string[] jsonTeamConfigurationPermissions;

        public string[] jsonDevelopmentLinePermissions;

        public string[] jsonIterationTypePermissions;

        public string[] jsonIterationPermissions;

        /// <summary>
        /// Read access is granted and removed through two separate arrays in the same request.
        /// </summary>
        public string[] membersToGiveReadAccess;

        public string[] membersToRemoveReadAccess;

        public bool isProcessProvider;

        public string owningApplicationKey;

        public string[] jsonConfigurationDataTypeInstances;

        public string internalProcessProviderUUID;
    }
}
