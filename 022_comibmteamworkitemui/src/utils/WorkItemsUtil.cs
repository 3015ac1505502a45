/*
 * Looks up one attribute of a work item fetched from a repository and returns the Id of the item
 * that attribute refers to, or null. Progress goes through a monitor begun here, and the finally
 * block always closes it and writes the exit trace.
 */
using System;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.process.common;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.common.model;
using com.ibm.team.workitem.common.query;
using com.ibm.team.workitem.common.workflow;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.common;

namespace com.ibm.team.workitem.ui.utils
{
    public class WorkItemsUtil
    {
        /// <summary>
        /// Returns the Id of the first entry whose key equals attribute and whose Id is non-null.
        /// Returns null when an input is null, the work item isn't found, or no entry qualifies.
        /// </summary>
        public static String GetAttributeId(ITeamRepository repository, String workItemItemId, String attribute, String message, IProgressMonitor monitor)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkItemsUtil: Entering GetAttributeId");
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, message, 100);
                // This early return still runs the finally block, so the monitor is marked done
                // even though nothing was fetched.
                if (repository == null || workItemItemId == null)
                {
                    return null;
                }
                WorkItemDTO workItemDTO = WorkItemClient.DefaultInstance.GetWorkItem(workItemItemId, repository, true, false, false, false, new SubProgressMonitor(monitor, 100));
                monitor.Worked(50);
                if (workItemDTO == null)
                {
                    monitor.Worked(40);
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "WorkItemsUtil: Exiting GetAttributeId - Could not find WorkItemDTO object");
                    return null;
                }

                // A key match whose Id is null does not end the search, so a later entry with the
                // same key can still supply the Id.
                foreach (AttributeEntry entry in workItemDTO.Attributes)
                {
                    if (entry.Key.Equals(attribute))
                    {
                        // If the matching value is not a UIItemDTO, the cast throws
                        // InvalidCastException; nothing here catches it, but the finally block
                        // still closes the monitor.
                        UIItemDTO itemDTO = (UIItemDTO)entry.Value;
                        String id = itemDTO.Id;
                        if (id != null)
                        {
                            monitor.Worked(40);
                            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkItemsUtil: Exiting GetAttributeId, returning id: " + id);
                            return id;
                        }
                    }
                }

                monitor.Worked(40);
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "WorkItemsUtil: Exiting GetAttributeId");
            }
            // Reached only when no entry yields a non-null Id.
            return null;

        }
    }
}
