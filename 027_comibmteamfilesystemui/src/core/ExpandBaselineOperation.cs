/*
 * Fetches a baseline's change-set data from the filesystem REST service for the given cfa. It
 * splits a two-unit progress budget evenly between obtaining the client and making the call. Done
 * sits in a finally block, so the monitor is closed even when either step throws.
 */
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.service.rest;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.ui.core
{
    public class ExpandBaselineOperation
    {
        public static BaselineSyncDTO ExpandBaseline(ParmsChangeSetsBaseline parms, string cfa,
                                                            IProgressMonitor monitor)
        {
            monitor.BeginWork(FilesystemUIResources.ExpandingBaseline, 2);
            try
            {
                IFilesystemDaemonRestService service = FSServiceInterfaceManager.DefaultInstance.GetFilesystemRestClient(cfa, new SubProgressMonitor(monitor, 1));

                return service.getChangeSetsBaseline(parms, new SubProgressMonitor(monitor, 1));
            }
            finally
            {
                monitor.Done();
            }
        }
    }
}
