/*
 * Extends the process REST service with web UI lookups: paged members, project and team areas with
 * a capped member count, and a configuration data flag. Because it inherits IProcessRestService,
 * an implementation must also provide every base operation.
 */
using com.ibm.team.repository.common.transport;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process.web
{
    /// <summary>
    /// This service name string is separate from the one on the base interface.
    /// </summary>
    [RestServiceName("com.ibm.team.process.internal.service.web.IProcessWebUIService")]
    public interface IProcessWebUIService : IProcessRestService
    {
        PagedMembersDTO getMembersPaged(ParmsGetMembers parms, IProgressMonitor monitor);
        ProjectAreaDTO getProjectAreaByUUIDWithLimitedMembers(com.ibm.team.process.web.ParmsProcessAreaWithLimits parms, IProgressMonitor monitor);
        TeamAreaDTO getTeamAreaByUUIDWithLimitedMembers(com.ibm.team.process.web.ParmsProcessAreaWithLimits parms, IProgressMonitor monitor);
        string getIsConfigurationDataEnabled(IProgressMonitor monitor);
        
    }
}
