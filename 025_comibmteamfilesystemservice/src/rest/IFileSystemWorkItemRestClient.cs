/*
 * Declares a REST service contract of four work-item operations, each taking a parameter object
 * plus a progress monitor; two return result DTOs.
 */
using com.ibm.team.filesystem.client.workitems;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.client.workitems.rest.parameters;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.service.rest
{
    /// <summary>
    /// The attribute supplies the service name string for this interface.
    /// </summary>
    [
        RestServiceName("com.ibm.team.filesystem.client.workitems.IFileSystemWorkItemRestClient")
    ]
    public interface IFileSystemWorkItemRestClient
    {
        com.ibm.team.filesystem.workitems.rest.DeliverAndResolveResultDTO postDeliverAndResolve(ParmsPostDeliverAndResolve parms, IProgressMonitor monitor);
        com.ibm.team.filesystem.workitems.rest.SubmitForReviewResultDTO postSubmitForReview(ParmsPostSubmitForReview parms, IProgressMonitor monitor);
        /// <summary>
        /// Add and remove share one parameter type and return nothing, unlike the first two.
        /// </summary>
        void postAddWorkItem(ParmsPostChangeSetWorkItem parms, IProgressMonitor monitor);
        void postRemoveWorkItem(ParmsPostChangeSetWorkItem parms, IProgressMonitor monitor);
    }
}
