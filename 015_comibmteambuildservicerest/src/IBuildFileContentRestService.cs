/*
 * Declares a one-method contract that takes a content item id plus monitor and reporter.
 */
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.build.service.rest
{
    public interface IBuildFileContentRestService
    {
        /// <summary>
        /// Returns void, so any output must reach callers through the reporter.
        /// </summary>
        void getcontent(string contentItemId, IProgressMonitor monitor, IBytesReporter reporter);
    }
}
