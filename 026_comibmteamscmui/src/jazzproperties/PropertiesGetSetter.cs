/*
 * Runs the filesystem client's property read and write for one resource as operations shown by a
 * status-bar progress viewer on the current dispatcher. GetPropertiesWithProgress gives null both
 * for a path outside any copy file area and for a failed fetch, tracing the failure as a warning
 * and telling the two apart through isException. SetPropertiesWithProgress instead passes any
 * failure on to its caller. Both copy the result out of the completion delegate into a local and
 * return that local.
 */
using System;
using System.Diagnostics;
using System.Windows.Threading;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.extender
{
    // The calls of this library's property extenders, beside 014's (built here as a linked file).
    internal partial class PropertiesGetSetter
    {
        /// <summary>
        /// The properties of a resource of the current copy file area, null when the path lies
        /// outside one or the fetch failed (isException then tells which).
        /// </summary>
        public static ResourcePropertyData GetPropertiesWithProgress(String strFullPath, bool computeFully, out bool isException)
        {
            // Set first, so the early null return for a path outside any copy file area reads as
            // no failure.
            isException = false;
            String copyFileArea = FilesystemClient.DefaultInstance.GetCopyFileArea(strFullPath);
            if (copyFileArea == null)
            {
                return null;
            }
            ResourcePropertyData resultData = null;
            Exception exception = null;
            OperationRunner<Object, ResourcePropertyData> runner = new OperationRunner<Object, ResourcePropertyData>(
                new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, CommonMessages.OPERATION_PROGRESS_MESSAGE));
            // Blocking, because resultData and exception are read as soon as Run returns.
            runner.IsBlocking = true;
            runner.Run(
                delegate(Object nullObject, IProgressMonitor monitor)
                {
                    return ResourcePropertyData.GetResourceProperties(strFullPath, copyFileArea, computeFully, monitor);
                },
                null,
                delegate(Object nullObject, ResourcePropertyData result, Boolean isCancelled, Exception error)
                {
                    // A failure is traced and kept only for isException, and resultData stays
                    // null.
                    if (error != null)
                    {
                        RTCTrace.Msg(TraceLevel.Warning, error);
                        exception = error;
                        return;
                    }
                    resultData = result;
                });
            // True only when the completion delegate got an error. Null with false means the path
            // had no copy file area or the fetch gave no data.
            isException = exception != null;
            return resultData;
        }

        /// <summary>
        /// Sends the change of a resource's properties, as SetPropertiesWithProgress(dto, ...)
        /// does for a resource known by its DTO.
        /// </summary>
        public static ResourcePropertyChangeResultDTO SetPropertiesWithProgress(String sandbox, String strFullPath,
            ParmsResourcePropertyChange change, String progressMessage)
        {
            ResourcePropertyChangeResultDTO resultDto = null;
            OperationRunner<Object, ResourcePropertyChangeResultDTO> runner = new OperationRunner<Object, ResourcePropertyChangeResultDTO>(
                new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, CommonMessages.OPERATION_PROGRESS_MESSAGE));
            runner.IsBlocking = true;
            runner.ThrowExceptions = true;
            runner.Run(
                delegate(Object nullObject, IProgressMonitor monitor)
                {
                    // All five units of work go to the client call through a sub-monitor, so its
                    // progress fills the whole task shown under progressMessage.
                    monitor = ProgressMonitorUtil.BeginWork(monitor, progressMessage, 5);
                    try
                    {
                        return FilesystemClient.DefaultInstance.SetResourceProperties(sandbox, strFullPath, change, new SubProgressMonitor(monitor, 5));
                    }
                    finally
                    {
                        // In finally, so the monitor is closed even when the client call throws.
                        monitor.Done();
                    }
                },
                null,
                delegate(Object nullObject, ResourcePropertyChangeResultDTO result, Boolean isCancelled, Exception error)
                {
                    // Unlike the read, an error is rethrown here instead of becoming a null
                    // result.
                    if (error != null)
                    {
                        throw error;
                    }
                    resultDto = result;
                });
            return resultDto;
        }
    }
}
