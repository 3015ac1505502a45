/*
 * Declares a modelled REST service contract whose only operation takes a build result UUID and a
 * build-state string.
 */
using com.ibm.team.build.service.rest;

namespace com.ibm.team.build.service.rest
{
    public interface IBuildResultCancelService : com.ibm.team.repository.common.transport.ITeamModelledRestService
    {
        /// <summary>
        /// The attribute's two strings pair a virtual resource path with an operation name.
        /// </summary>
        [com.ibm.team.foundation.dtos.RestServiceName("resource/virtual/build/result", "buildstate")]
        void putBuildResult(string resultUUID, string buildState);
    }
}
