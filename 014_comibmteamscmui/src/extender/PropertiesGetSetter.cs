/*
 * Reads and changes the properties of one file in a sandbox, running each server call through a
 * blocking OperationRunner whose progress is shown by a VsStatusbarProgressViewer on the current
 * dispatcher. The line delimiter, MIME type and user property methods each fill one part of a
 * ParmsResourcePropertyChange and pass it to SetPropertiesWithProgress, which calls
 * FilesystemClient.SetResourceProperties and rethrows any failure. Reading works the other way
 * round: the one-argument GetPropertiesWithProgress finds the path's copy file area and, only when
 * its daemon is running, calls the sandbox overload, which logs failures and reports them through
 * an out flag rather than throwing.
 */
using System; 
using System.Diagnostics;
using System.Windows; 
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;  
using com.ibm.team.foundation.ui.operationrunner; 
using com.ibm.team.foundation.ui.util; 
using com.ibm.team.RTC.NET.diagnostic; 
using com.ibm.team.filesystem.client; 
using com.ibm.team.filesystem.client.rest.parameters; 
using com.ibm.team.filesystem.rest.client.resource; 
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.extender
{
	internal partial class PropertiesGetSetter
	{
        public static ResourcePropertyChangeResultDTO ChangeLineDelimiterWithProgress(ResourcePropertiesDTO dto, LineDelimiterType delimiter)
        { 
            ParmsResourcePropertyChange change = new ParmsResourcePropertyChange();
            // The delimiter is sent as the enum member's name in lower case.
            change.lineDelimiter = delimiter.ToString().ToLower(); 
            return SetPropertiesWithProgress(dto, change, ScmUIResources.LINE_DELIMITER_PROGRESS); 
        } 

        public static ResourcePropertyChangeResultDTO ChangeMimeTypeWithProgress(ResourcePropertiesDTO dto, string mimeType)
        { 
            ParmsResourcePropertyChange change = new ParmsResourcePropertyChange(); 
            change.mimeType = mimeType; 
            return SetPropertiesWithProgress(dto, change, ScmUIResources.MIME_TYPE_PROGRESS); 
        } 

        public static ResourcePropertyChangeResultDTO ReplaceUserPropertiesWithProgress(ResourcePropertiesDTO dto, PropertyDictionary dictionary) 
        { 
            ParmsResourcePropertyChange change = new ParmsResourcePropertyChange();
            // The array is sized to the dictionary's count and filled slot by slot in key
            // enumeration order, so an empty dictionary yields a zero-length array rather than
            // null.
            ParmsProperty[] replacementProperties = new ParmsProperty[dictionary.Count];
            Int32 index = 0; 
            foreach (String key in dictionary.Keys) 
            { 
                ParmsProperty keyValue = new ParmsProperty();
                keyValue.propertyName = key; 
                keyValue.propertyValue = dictionary[key];
                replacementProperties[index] = keyValue;
                index += 1;
            }

            change.replacementProperties = replacementProperties;
            return SetPropertiesWithProgress(dto, change, ScmUIResources.USER_PROPERTIES_PROGRESS); 
        }

        public static ResourcePropertyChangeResultDTO SetPropertiesWithProgress(ResourcePropertiesDTO dto,
            ParmsResourcePropertyChange change, String progressMessage)
        {
            ResourcePropertyChangeResultDTO resultDto = null;
            // The viewer binds to the dispatcher of the calling thread, so these methods are meant
            // to be entered from the thread that owns the UI.
            VsStatusbarProgressViewer viewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher,
                CommonMessages.OPERATION_PROGRESS_MESSAGE);
            OperationRunner<Object, ResourcePropertyChangeResultDTO> runner =
                new OperationRunner<Object, ResourcePropertyChangeResultDTO>(viewer);

            runner.IsBlocking = true;
            // Together with the rethrow in the completion delegate, this makes a failed change
            // reach the caller as an exception, while a cancelled run returns null.
            runner.ThrowExceptions = true;
            runner.Run(
                delegate(Object nullObject, IProgressMonitor monitor)
                {
                    // All 5 units of work are handed to the SubProgressMonitor below, so the
                    // server call drives the whole progress range.
                    monitor = ProgressMonitorUtil.BeginWork(monitor, progressMessage, 5);
                    try
                    {
                        FilesystemClient service = FilesystemClient.DefaultInstance;
                        return service.SetResourceProperties(dto.Path.SandboxPath,
                            PathUtil.GetResourcePath(dto.Path.RelativePath), change,
                            new SubProgressMonitor(monitor, 5));
                    }
                    finally
                    {
                        // Done runs in finally so the progress display is closed even when the
                        // server call throws.
                        monitor.Done();
                    }
                },
                null,
                delegate(Object nullObject, ResourcePropertyChangeResultDTO result, Boolean isCancelled, Exception error)
                {
                    if (isCancelled)
                    {
                        return;
                    }
                    if (error != null)
                    {
                        throw error;
                    }
                    // The result leaves the delegate only through this captured local, so the
                    // return value depends on the blocking run having invoked this delegate before
                    // Run returns.
                    resultDto = result;
                });



            return resultDto;
        }
        /// <summary>
        /// Returns null with isException false both when the path has no copy file area and when
        /// that area's daemon is not running, so callers cannot tell these cases apart from a
        /// cancelled read.
        /// </summary>
        public static ResourcePropertiesDTO GetPropertiesWithProgress(String strFullPath, out Boolean isException)
        {
            isException = false;

            FilesystemClient c = FilesystemClient.DefaultInstance;
            String copyFileArea = c.GetCopyFileArea(strFullPath);
            if (copyFileArea != null)
            {
                FSServiceInterfaceManager manager = FSServiceInterfaceManager.DefaultInstance;
                if (manager.IsDaemonRunning(copyFileArea))
                {
                    return GetPropertiesWithProgress(copyFileArea, strFullPath, out isException);
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the set path, failures are traced at Warning level and turned into isException
        /// rather than thrown.
        /// </summary>
        public static ResourcePropertiesDTO GetPropertiesWithProgress(String sandbox, String strFullPath, out Boolean isException)
        {
            ResourcePropertiesDTO resultDto = null;
            Exception exception = null;
            VsStatusbarProgressViewer viewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher,
                CommonMessages.OPERATION_PROGRESS_MESSAGE);
            OperationRunner<Object, ResourcePropertiesDTO> runner =
                new OperationRunner<Object, ResourcePropertiesDTO>(viewer);

            runner.IsBlocking = true;
            runner.Run(
                // RunWithProgress
                delegate(Object nullObject, IProgressMonitor monitor)
                {
                    monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.PROPERTIES_PROGRESS, 1);
                    try
                    {
                        FilesystemClient service = FilesystemClient.DefaultInstance;
                        // No monitor is passed to the server call, so the single unit of work
                        // begun above only completes at Done.
                        return service.GetResourceProperties(sandbox, strFullPath, null);
                    }
                    finally
                    {
                        monitor.Done();
                    }
                },
                null,
                // RunCompleted
                delegate(Object nulObject, ResourcePropertiesDTO result, Boolean isCancelled, Exception error)
                {
                    if (isCancelled)
                    {
                        return;

                    }
                    if (error != null)
                    {
                        RTCTrace.Msg(TraceLevel.Warning, error);
                        exception = error;
                        return;
                    }
                    resultDto = result;
                });
            // The flag is true only when the completion delegate stored an error; a cancelled read
            // leaves it false with a null result.
            isException = exception != null ? true : false;
            return resultDto;
        }
    }
} 
