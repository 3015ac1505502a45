/*
 * Declares the contract of a process REST service: a static class of integer item-type codes, and
 * an interface whose operations read and change project areas, team areas, process definitions,
 * iterations, permissions and members. Every operation takes an IProgressMonitor as its last
 * argument, and all but four also take one parameter object from the Parms classes, which carries
 * the request fields. Paged lookups return a ResultSetDTO rather than an array. The
 * RestServiceName attribute ties the interface to a fixed service name string.
 */
using com.ibm.team.repository.common.transport;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process
{
    /// <summary>
    /// constants to identify process item types
    /// </summary>
    public static class IProcessRestServiceConsts
    {
        /// <summary>
        /// The five codes are distinct plain ints, 1 through 5; int fields that hold an item type
        /// are not checked against them by the compiler, so any other value still builds.
        /// </summary>
        public const int PROJECT = 1;
        public const int TEAM = 2;
        public const int DEV_LINE = 3;
        public const int ITERATION_TYPE = 4;
        public const int ITERATION = 5;
    }

    /// <summary>
    /// The attribute's string does not follow the C# namespace or file location, so moving or
    /// renaming the interface leaves the service name unchanged.
    /// </summary>
    [RestServiceName("com.ibm.team.process.internal.common.service.IProcessRestService")]
    public interface IProcessRestService : ITeamModelledRestService
    {
        ProcessAreaDTO[] getProcessAreasForUser(ParmsGetProcessAreasForUser parms, IProgressMonitor monitor);
        ProcessAreaDTO[] getProcessAreaHierarchies(IProgressMonitor monitor);

        ProjectAreaDTO[] getProjectAreas(IProgressMonitor monitor);
        ProjectAreaDTO[] getAllProjectAreas(ParmsGetAllProjectAreas parms, IProgressMonitor monitor);
        /// <summary>
        /// Unlike getAllProjectAreas, this returns a ResultSetDTO and takes its page number and
        /// size from the parameter object.
        /// </summary>
        ResultSetDTO getProjectAreasPaged(ParmsGetProjectAreasPaged parms, IProgressMonitor monitor);
        /// <summary>
        /// ParmsUUID carries a single uuid string; the same wrapper identifies project areas, team
        /// areas and process definitions across several operations here.
        /// </summary>
        ProjectAreaDTO getProjectAreaByUUID(ParmsUUID projectAreaId, IProgressMonitor monitor);
        PermissionDTO[] getPermissionExtensions(ParmsPermissionContext permissionContext, IProgressMonitor monitor);
        PermissionConfigurationDTO[] getPermissions(ParmsGetPermissions parms, IProgressMonitor monitor);
        ResultSetDTO getMembersWithReadAccess(ParmsGetMembersWithReadAccess parms, IProgressMonitor monitor);

        TeamAreaDTO getTeamAreaByUUID(ParmsUUID teamAreaId, IProgressMonitor monitor);

        ProcessAreaDTO getProjectHierarchy(ParmsUUID projectAreaId, IProgressMonitor monitor);

        ProcessAreaDTO getHierarchyForTeamArea(ParmsUUID teamAreaId, IProgressMonitor monitor);

        ProcessDefinitionDTO[] getAllProcessDefinitions(ParmsGetAllProcessDefinitions parmsGetAllProcessDefinitions, IProgressMonitor monitor);

        DevelopmentLineDTO[] getProjectDevelopmentLines(ParmsGetDevelopmentLines parms, IProgressMonitor monitor);

        IterationTypeDTO[] getIterationTypes(ParmsGetIterationTypes parms, IProgressMonitor monitor);

        IterationDTO[] getTeamAreaIterations(ParmsGetIterations parms, IProgressMonitor monitor);

        IterationDTO[] getIterations(ParmsGetIterations parms, IProgressMonitor monitor);

        /// <summary>
        /// Returns a plain string rather than a DTO, as postTeamArea does too.
        /// </summary>
        string postProjectArea(ParmsPostProjectArea projectAreaParms, IProgressMonitor monitor);

        string postTeamArea(ParmsPostTeamArea teamAreaParms, IProgressMonitor monitor);

        void postDeployPredefinedProcessDefinitions(ParmsPostPredefinedProcessDefinitions parms, IProgressMonitor monitor);

        void postArchiveProcessItem(ParmsArchiveProcessItem parms, IProgressMonitor monitor);

        void postUnarchiveProcessArea(ParmsUnarchiveProcessArea parms, IProgressMonitor monitor);

        void postInitializeProjectArea(ParmsUUID parms, IProgressMonitor monitor);

        void postGenerateTeamInvitations(ParmsGenerateTeamInvitations parms, IProgressMonitor monitor);

        ResultSetDTO getContributors(ParmsGetContributors parms, IProgressMonitor monitor);

        ProcessDefinitionDTO getProcessDefinitionById(ParmsGetProcessDefinitionById parms, IProgressMonitor monitor);

        /// <summary>
        /// Although it deletes, it still returns a ProcessDefinitionDTO.
        /// </summary>
        ProcessDefinitionDTO postDeleteProcessDefinition(ParmsUUID parms, IProgressMonitor monitor);

        ProcessDefinitionDTO postProcessDefinition(ParmsPostProcessDefinition parms, IProgressMonitor monitor);

        ResultSetDTO getProcessDefinitions(ParmsGetProcessDefinitions parms, IProgressMonitor monitor);

        ProcessProviderDTO[] getAllProcessProviders(ParmsGetAllProcessProviders parms, IProgressMonitor monitor);

        bool getIsOslcCoreEnabled(IProgressMonitor monitor);

        string getEmailSubjectAndBody(ParmsGetEmailSubjectAndBody parms, IProgressMonitor monitor);

        string getLPACreateProjectAreaUrl(IProgressMonitor monitor);

        LPAProjectAreaDTO[] getLPAContainingProjectAreaUrl(ParmsUUID projectAreaItemIdValue, IProgressMonitor monitor);

        string getApplication(ParmsGetApplication parms, IProgressMonitor monitor);
    }
}
