/*
 * Builds WorkItemHistoryWrapper objects from the attribute entries of a work item DTO, and finds
 * the start-working action for a type and state. GetWorkItemHistoryWrapper fetches the DTO,
 * creates a wrapper stamped with the current UTC time, and has the first GetWorkItemWrapper
 * overload fill it. That overload writes each recognized attribute straight into the wrapper it is
 * given. The second overload gathers the same attributes into locals and then constructs the
 * wrapper, using the project area's Parent as the repository. Both overloads look the project area
 * up by UUID when they have only its id. IsStartWorkingTrue applies the same id suffix rule that
 * GetStartActionID uses.
 */
using System;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.client.internalimpl;

namespace com.ibm.team.workitem.ui.utils
{
    /// <summary>
    /// Holds only static helpers and keeps no state between calls.
    /// </summary>
    public class WorkItemWrapperUtil
    {
        /// <summary>
        /// Fetches the work item with the item id from the repository as a history wrapper.
        /// </summary>
        public static WorkItemHistoryWrapper GetWorkItemHistoryWrapper(ITeamRepository repository, String itemId, IProgressMonitor monitor)
        {
            WorkItemDTO workItem = WorkItemClient.DefaultInstance.GetWorkItem(itemId, repository, true, false, false, false, monitor);
            // The summary and location start as null and the id as 0; the attribute scan fills the
            // summary and id but not the location. The timestamp is DateTime.ToBinary written as a
            // decimal string.
            WorkItemHistoryWrapper wrapper = new WorkItemHistoryWrapper(repository.ConnectionInfo.RepositoryURI, itemId, null, 0, null,
                DateTime.UtcNow.ToBinary().ToString());
            return GetWorkItemWrapper(workItem, wrapper, repository, monitor);
        }

        public static WorkItemHistoryWrapper GetWorkItemWrapper(WorkItemDTO workItem, WorkItemHistoryWrapper wiWrapper, ITeamRepository repository, IProgressMonitor monitor)
        {
            // Entries are read in array order, unknown keys are ignored, and a repeated key
            // overwrites the earlier value. Each case casts Value to the type it expects, so a
            // value of another type throws InvalidCastException.
            AttributeEntry[] entries = workItem.Attributes;
            if (entries != null && entries.Length > 0)
            {
                for (int i = 0; i < entries.Length; i++)
                {
                    string key = entries[i].Key;
                    switch (key)
                    {
                        case "summary":
                            wiWrapper.Summary = ((ContentDTO)entries[i].Value).Content;
                            break;
                        case "id":

                            UIItemDTO uiDTO = (UIItemDTO)entries[i].Value;
                            if (uiDTO == null)
                            {
                                break;
                            }
                            // The id text must be numeric; "42" becomes 42, while anything
                            // non-numeric makes Int32.Parse throw FormatException.
                            wiWrapper.Id = Int32.Parse(uiDTO.Id);
                            break;

                        case "workItemType":

                            UIItemDTO workItemTypeDTO = (UIItemDTO)entries[i].Value;
                            if (workItemTypeDTO == null)
                            {
                                break;
                            }
                            // The icon location is resolved for each type entry and state entry,
                            // passing the repository and the monitor along to
                            // ImageLocationFetcher.
                            System.Uri icon = ImageLocationFetcher.GetImageLocation(workItemTypeDTO.IconUrl, repository, monitor);
                            wiWrapper.Type = new WorkItemType(workItemTypeDTO.Id, workItemTypeDTO.Label, icon, null);

                            break;

                        case "internalState":

                            UIItemDTO stateDTO = (UIItemDTO)entries[i].Value;
                            if (stateDTO == null)
                            {
                                break;
                            }
                            System.Uri stateicon = ImageLocationFetcher.GetImageLocation(stateDTO.IconUrl, repository, monitor);
                            wiWrapper.State = new State(stateDTO.Id, stateDTO.Label, stateicon, null);

                            break;
                        case "stateGroup":

                            // This depends on State being set already, by an earlier
                            // "internalState" entry or by the caller. If "stateGroup" comes before
                            // "internalState" in the array, it is skipped.
                            if (wiWrapper.State == null)
                            {
                                break;
                            }
                            wiWrapper.State.StateGroup = Int32.Parse(((UIItemDTO)entries[i].Value).Id);

                            break;

                        case "owner":
                            ContributorDTO ownerDTO = (ContributorDTO)entries[i].Value;
                            if (ownerDTO == null)
                            {
                                break;
                            }
                            wiWrapper.OwnerItemId = ownerDTO.ItemId;
                            break;

                        case "projectArea":

                            UIItemDTO projectAreaDTO = (UIItemDTO)entries[i].Value;
                            if (projectAreaDTO != null)
                            {
                                wiWrapper.ProjectAreaItemId = projectAreaDTO.Id;
                            }
                            break;
                    }
                }
            }

            // A ProjectArea the caller already set is kept, and the repository lookup runs only
            // when an id was found in the entries.
            if (wiWrapper.ProjectArea == null
                && wiWrapper.ProjectAreaItemId != null)
            {
                wiWrapper.ProjectArea = ProcessFactory.GetProcessClient().GetProjectAreaByUUID(repository, wiWrapper.ProjectAreaItemId, monitor);
            }

            return wiWrapper;
        }

        /// <summary>
        /// projecArea must not be null, since its Parent serves as the repository for icon lookups,
        /// the wrapper's web location and the project area lookup.
        /// </summary>
        public static WorkItemHistoryWrapper GetWorkItemWrapper(String itemId, WorkItemDTO workItem, ProjectAreaWorkingCopy projecArea, IProgressMonitor monitor)
        {
            AttributeEntry[] entries = workItem.Attributes;
            string summary = null;
            // Stays 0 when there is no "id" entry, and that 0 then goes into the wrapper and its
            // web location.
            int Id = 0;
            WorkItemType workItemType = null;
            State state = null;
            string ownerId = null;
            string projectAreaId = null;
            if (entries != null && entries.Length > 0)
            {
                for (int i = 0; i < entries.Length; i++)
                {
                    string key = entries[i].Key;
                    switch (key)
                    {
                        case "summary":
                            summary = ((ContentDTO)entries[i].Value).Content;
                            break;
                        case "id":

                            UIItemDTO uiDTO = (UIItemDTO)entries[i].Value;
                            if (uiDTO == null)
                            {
                                break;
                            }
                            Id = Int32.Parse(uiDTO.Id);
                            break;
                        case "workItemType":

                            UIItemDTO workItemTypeDTO = (UIItemDTO)entries[i].Value;
                            if (workItemTypeDTO == null)
                            {
                                break;
                            }
                            System.Uri icon = ImageLocationFetcher.GetImageLocation(workItemTypeDTO.IconUrl, projecArea.Parent, monitor);
                            workItemType = new WorkItemType(workItemTypeDTO.Id, workItemTypeDTO.Label, icon, null);
                            break;
                        case "internalState":

                            UIItemDTO stateDTO = (UIItemDTO)entries[i].Value;
                            if (stateDTO == null)
                            {
                                break;
                            }
                            System.Uri stateicon = ImageLocationFetcher.GetImageLocation(stateDTO.IconUrl, projecArea.Parent, monitor);
                            state = new State(stateDTO.Id, stateDTO.Label, stateicon, null);
                            break;
                        case "stateGroup":

                            if (state == null)
                            {
                                break;
                            }
                            state.StateGroup = Int32.Parse(((UIItemDTO)entries[i].Value).Id);
                            break;
                        case "owner":
                            ContributorDTO ownerDTO = (ContributorDTO)entries[i].Value;
                            if (ownerDTO == null)
                            {
                                break;
                            }
                            ownerId = ownerDTO.ItemId;
                            break;

                        case "projectArea":

                            UIItemDTO projectAreaDTO = (UIItemDTO)entries[i].Value;
                            if (projectAreaDTO != null)
                            {
                                projectAreaId = projectAreaDTO.Id;
                            }
                            break;
                    }
                }
            }

            // The constructor derives the web location from Id and the repository, so the location
            // uses the parsed id.
            var wiWrapper = new WorkItemHistoryWrapper(itemId, summary, Id, projecArea.Parent);
            wiWrapper.OwnerItemId = ownerId;
            wiWrapper.ProjectAreaItemId = projectAreaId;
            wiWrapper.State = state;
            wiWrapper.Type = workItemType;
            

            // The constructor leaves ProjectArea null, so this lookup runs whenever a project area
            // id was found, even though projecArea was passed in.
            if (wiWrapper.ProjectArea == null
                && wiWrapper.ProjectAreaItemId != null)
            {
                wiWrapper.ProjectArea = ProcessFactory.GetProcessClient().GetProjectAreaByUUID(projecArea.Parent, wiWrapper.ProjectAreaItemId, monitor);
            }
            return wiWrapper;
        }

        /// <summary>
        /// Asks for the "actionValues" of the type in the given state and returns the id of the
        /// first value whose id ends with "StartWorking" or whose label ends with "Start Working",
        /// ignoring case. Both tests are made on each value before moving to the next, so the order
        /// of the values decides. Returns null when nothing matches.
        /// </summary>
        internal static string GetStartActionID(ProjectAreaWorkingCopy projectArea, string typeID, string stateID)
        {
            UIItemDTO[] values = WorkItemClient.DefaultInstance.GetValues(projectArea, typeID, "actionValues", null, null, stateID, null, null);
            if (values != null && values.Length > 0)
            {
                foreach (UIItemDTO val in values)
                {
                    
                    if (val.Id.EndsWith("StartWorking", true, null))
                    {
                        return val.Id;
                    }

                    if (val.Label.EndsWith("Start Working", true, null))
                    {
                        return val.Id;
                    }
                }
            }
            return null;
        }

        internal static bool IsStartWorkingTrue(String actionvalue)
        {
            // A null value gives false. The test ignores case, so "x.startworking" gives true.
            if (actionvalue != null && actionvalue.EndsWith("StartWorking", true, null))
            {
                return true;
            }
            return false;
        }
    }
}
