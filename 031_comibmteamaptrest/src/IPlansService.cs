using System;
using com.ibm.team.repository.common.transport;
using com.ibm.team.foundation.dtos;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.apt.rest {

    /// <summary>
    /// Parameter container for getProjectConfiguration; the public field and parameterless
    /// constructor let the wrapper be created empty and filled in before the call.
    /// </summary>
    public class GetProjectConfigurationParams: IParameterWrapper {
		public String projectAreaId;

		public GetProjectConfigurationParams() {}
	}

    /// <summary>
    /// Parameter container for getPlanItems: planItemId names the plan item to search under and
    /// owner restricts results to that owner's items.
    /// </summary>
    public class GetPlanItemsParams: IParameterWrapper {
		public String planItemId;
		public String owner;

		public GetPlanItemsParams() {}
    }

	/// <summary>
	/// The service name must match the server-side REST service identifier exactly, or calls
	/// through this contract cannot be routed to it.
	/// </summary>
	[RestServiceName("com.ibm.team.apt.internal.service.rest.IVSClientPlanRestService")]
	public interface IVSClientPlanRestService : ITeamModelledRestService {
		/**
	     * Retrieves the plan search results.
	     * @param param the parameters, for more information, see {@link SearchParams}
	     * @param monitor The monitor to report progress.  May be <tt>null</tt>.
	     * @see {@link PlanSearchResultDTO}
	     * @see {@link SearchParams}
	     */

		com.ibm.team.apt.rest.vsclient.PlanSearchResultDTO getPlanSearchResults(SearchParams param, IProgressMonitor monitor);

		/**
	     * Retrieves the plan item search results, it will find all plan items for the specified owner launching the specified plan item.
	     * @param param the parameters, for more information, see {@link GetPlanItemsParams}
	     * @param monitor The monitor to report progress.  May be <tt>null</tt>.
	     * @see {@link PlanItemSearchResultDTO}
	     * @see {@link GetPlanItemsParams}
	     */

		com.ibm.team.apt.rest.vsclient.PlanItemSearchResultDTO getPlanItems(GetPlanItemsParams param, IProgressMonitor monitor);

		/**
	     * Retrieves the configuration of the specified project area.
	     * @param param the parameters, for more information, see {@link GetProjectConfigurationParams}
	     * @param monitor The monitor to report progress.  May be <tt>null</tt>.
	     * @see {@link ProjectConfigurationDTO}
	     * @see {@link GetProjectConfigurationParams}
	     */

		com.ibm.team.apt.rest.vsclient.ProjectConfigurationDTO getProjectConfiguration(GetProjectConfigurationParams param, IProgressMonitor monitor);
	}
}
