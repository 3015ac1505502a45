using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.client;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest.internalimpl;

namespace com.ibm.team.process.client.internalimpl
{
    /// <summary>
    /// Singleton over the process REST service; every call looks up the service again for the
    /// given repository, so one instance serves every connection. It also keeps the project areas
    /// the user connected to (ProcessClient.Connections.cs).
    /// </summary>
    public partial class ProcessClient : IProcessClient
    {
        private static readonly ProcessClient instance = new ProcessClient(null);

        public static ProcessClient DefaultInstance
        {
            get { return instance; }
        }

        public static ProcessClient GetInstance()
        {
            return instance;
        }

        private static IProcessRestService GetProcessRestService(ITeamRepository repository)
        {
            ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
            return manager.GetModeledRestServiceInterface<IProcessRestService>();
        }

        /// <summary>
        /// The development lines of the project area; archived ones only when includeArchived.
        /// </summary>
        public DevelopmentLineDTO[] GetProjectDevLines(ITeamRepository repository, string projectAreaId, bool includeArchived, IProgressMonitor monitor)
        {
            ParmsGetDevelopmentLines parms = new ParmsGetDevelopmentLines { uuid = projectAreaId, includeArchived = includeArchived };
            return GetProcessRestService(repository).getProjectDevelopmentLines(parms, monitor);
        }

        /// <summary>
        /// The top-level iterations of the development line, each with its nested iterations.
        /// </summary>
        public IterationDTO[] GetDevLineIterations(ITeamRepository repository, string devLineId, bool includeArchived, IProgressMonitor monitor)
        {
            ParmsGetIterations parms = new ParmsGetIterations { uuid = devLineId, includeArchived = includeArchived };
            return GetProcessRestService(repository).getIterations(parms, monitor);
        }

        /// <summary>
        /// The iterations of the development line that the team area follows.
        /// </summary>
        public IterationDTO[] GetTeamAreaIterations(ITeamRepository repository, string teamAreaId, bool includeArchived, IProgressMonitor monitor)
        {
            ParmsGetIterations parms = new ParmsGetIterations { uuid = teamAreaId, includeArchived = includeArchived };
            return GetProcessRestService(repository).getTeamAreaIterations(parms, monitor);
        }
    }
}
