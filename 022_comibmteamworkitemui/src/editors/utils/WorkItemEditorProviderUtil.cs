/*
 * Opens a work item in a tabbed editor from one of three starting points: a history entry, a
 * numeric id, or an item id string. Each entry point fills a private holder and hands it to an
 * operation runner. A fetch step runs under a progress dialog, fills in missing summary, id,
 * project area and type from the server, loads editor presentation data and returns a string that
 * the completion callback inspects. The callback reports errors and falls back to the web view
 * when no result came back or the project area asks for it. Otherwise it shows an existing editor,
 * or creates one and records it in history in the background.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.core.operationrunner;

using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.foundation.ui.operationrunner;

using com.ibm.team.process.common;

using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.repository;

using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.ui;

using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;

using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.web.location;
using com.ibm.team.workitem.ui.explorer.attributes;

using com.ibm.team.workitem.common.wrapper;

using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.workitem.ui.workitemhistory.events;
using com.ibm.team.workitem.ui.web.internalimpl;
using System.Diagnostics;

using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.openworkitem;


using com.ibm.team.workitem.ui.resources;
using WorkItemHistoryWrapper = com.ibm.team.workitem.ui.wrappers.WorkItemHistoryWrapper;

namespace com.ibm.team.workitem.ui.editors.utils
{
    internal class WorkItemEditorProviderUtil
    {
        /// <summary>The attachment content service of the repository.</summary>
        internal static com.ibm.team.workitem.common.rest.internalrest.IAttachmentRestService GetContentService(ITeamRepository repository)
        {
            // Resolved on every call through the proxy's per-repository interface manager; nothing
            // is cached here.
            return com.ibm.team.repository.service.rest.internalimpl.RepositoryRestServiceProxy.DefaultInstance
                .GetServiceInterfaceManagerForRepository(repository)
                .GetModeledRestServiceInterface<com.ibm.team.workitem.common.rest.internalrest.IAttachmentRestService>();
        }

        /// <summary>
        /// Copies everything the history entry already knows, so when all required fields are
        /// present the fetch step skips the attribute request. A null repository URL leaves
        /// Repository null; the fetch then returns null and the callback does nothing.
        /// </summary>
        internal static void OpenWorkIteminEditor(DependencyObject depObj, WorkItemHistoryWrapper wiWrapper)
        {
            IProgressViewer viewer = new ProgressMonitorDialog(depObj, WorkItemUIResources.Opening_Work_Item);

            AttribInputHolderForOpenWorkItem attri = new AttribInputHolderForOpenWorkItem();
            attri.Id = wiWrapper.Id;
            string repoUri = wiWrapper.RepositoryURL;
            if(repoUri != null)
            {
                ITeamRepository teamRepo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repoUri);
                attri.Repository = teamRepo;
            }
            attri.DepObj = depObj;
            attri.ItemId = wiWrapper.ItemId;
            attri.ProjectArea = wiWrapper.ProjectArea;
            attri.Summary = wiWrapper.Summary;
            attri.Type = wiWrapper.Type;

            // The runner calls GetWorkItemByIdInfo with the holder and a progress monitor, then
            // passes the holder, its returned string, the cancel flag and any exception to
            // OpenWorkItemWithRequestInfo.
            OperationRunner<AttribInputHolderForOpenWorkItem, string> runner = new OperationRunner<AttribInputHolderForOpenWorkItem, string>(viewer);
            runner.IsBlocking = true;
            runner.Run(GetWorkItemByIdInfo, attri, OpenWorkItemWithRequestInfo);
        }

        /// <summary>
        /// Only the numeric id and repository are known, so IsCompletewithInfo fails and the fetch
        /// step always asks the server for the rest.
        /// </summary>
        internal static void OpenWorkIteminEditor(DependencyObject depObj, ITeamRepository repository, int workitemId)
        {
            IProgressViewer viewer = new ProgressMonitorDialog(depObj, WorkItemUIResources.Opening_Work_Item);

            AttribInputHolderForOpenWorkItem attri = new AttribInputHolderForOpenWorkItem();
            attri.Id = workitemId;
            attri.Repository = repository;
            attri.DepObj = depObj;

            OperationRunner<AttribInputHolderForOpenWorkItem, string> runner = new OperationRunner<AttribInputHolderForOpenWorkItem, string>(viewer);
            runner.IsBlocking = true;
            runner.Run(GetWorkItemByIdInfo, attri, OpenWorkItemWithRequestInfo);
        }

        /// <summary>
        /// Starts from the item id string. Id stays 0 until the fetch fills it, and unlike the
        /// other overloads the runner is non-blocking.
        /// </summary>
        internal static void OpenWorkIteminEditor(DependencyObject depObj, ITeamRepository repository, string itemId)
        {
            IProgressViewer viewer = new ProgressMonitorDialog(depObj, WorkItemUIResources.Opening_Work_Item);

            AttribInputHolderForOpenWorkItem attri = new AttribInputHolderForOpenWorkItem();
            attri.ItemId = itemId;
            attri.Repository = repository;
            attri.DepObj = depObj;

            OperationRunner<AttribInputHolderForOpenWorkItem, string> runner = new OperationRunner<AttribInputHolderForOpenWorkItem, string>(viewer);
            runner.IsBlocking = false;
            runner.Run(GetWorkItemByItemIdInfo, attri, OpenWorkItemWithRequestInfo);
        }

        /// <summary>
        /// Carries what is known about the work item from the entry point through the fetch step
        /// into the callback; the fetch step writes missing fields back into the same instance.
        /// </summary>
        private class AttribInputHolderForOpenWorkItem
        {
            /// <summary>
            /// Zero means the numeric id is not yet known; IsCompletewithInfo treats anything below
            /// 1 as missing.
            /// </summary>
            public int Id = 0;
            public string ItemId;
            public string Summary;
            public WorkItemType Type;
            public ProjectAreaWorkingCopy ProjectArea;
            public ITeamRepository Repository;
            public DependencyObject DepObj;
            /// <summary>
            /// True only when Id is at least 1, ItemId and Summary are non-empty, and Type,
            /// ProjectArea and Repository are set; DepObj is not checked.
            /// </summary>
            public Boolean IsCompletewithInfo()
            {
                if(Id < 1)
                {
                    return false;
                }

                if(string.IsNullOrEmpty(ItemId) || string.IsNullOrEmpty(Summary))
                {
                    return false;
                }

                if(Type == null)
                {
                    return false;
                }
                if(ProjectArea == null)
                {
                    return false;
                }
                if(Repository == null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Runs after the fetch step. Cancellation ends silently, an exception is reported, and an
        /// empty result opens the web view instead of an editor; otherwise the editor is shown or
        /// built. The work after these early returns is wrapped so that its failures are only
        /// traced.
        /// </summary>
        private static void OpenWorkItemWithRequestInfo(AttribInputHolderForOpenWorkItem argument, string result, Boolean iscanceled, Exception exception)
        {
            if(iscanceled)
            {
                return;
            }
            if(exception != null)
            {
                if(exception is TeamRepositoryException)
                {
                    TeamRepositoryException tre = exception as TeamRepositoryException;
                    // A permission failure raised on the server is recognised by its remote type
                    // name and gets its own dialog with user action and explanation; all other
                    // exceptions go to the general handler below.
                    if(tre.RemoteExceptionType != null && tre.RemoteExceptionType.Equals("com.ibm.team.repository.common.PermissionDeniedException"))
                    {
                        MessageDetails detail = new MessageDetails(WorkItemUIResources.WorkItemOpenPermissionDenied,
                                                                      WorkItemUIResources.WorkItemOpenPermissionDenied_MessageId,
                                                                      WorkItemUIResources.WorkItemOpenPermissionDenied_UserAction, WorkItemUIResources.WorkItemOpenPermissionDenied_UserExplanation,
                                                                      exception);


                        MessageDialog.Error(WorkItemUIResources.OpenWorkItem, detail);
                        return;
                    }
                }
                ExceptionHandler.HandleException(WorkItemUIResources.OpenWorkItem, WorkItemUIResources.WorkItemCannotOpen, exception);
                return;
            }

            if(string.IsNullOrEmpty(result))
            {
                // Example: a null result with Repository set and Id 42 opens the web view URL
                // built from "42"; with Id still 0, nothing opens.
                if(!(argument == null || argument.Repository == null || argument.Id <= 0))
                {
                    ResourceLocation loc = WorkItemWebUrl.GetViewWorkItemWebUrl(argument.Id.ToString(), argument.Repository);
                    VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(loc.WebURL);
                }
                return;
            }

            try
            {
                // The project area's item id decides whether unsupported items go to the web view.
                // If ProjectArea is still null here, the resulting exception is caught below and
                // only traced.
                if(EditorPreferenceUtil.ShouldOpenUnsupportedInWebWI(argument.ProjectArea.DTO.ItemId))
                {
                    ResourceLocation loc = WorkItemWebUrl.GetViewWorkItemWebUrl(argument.Id.ToString(), argument.ProjectArea.Parent);
                    VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(loc.WebURL);
                    return;
                }

                RtcEditViewController rtcController;
                bool alreadyOpen;
                // The manager looks the controller up by ItemId and reports through alreadyOpen
                // whether an editor for it exists, so a second open of the same item only shows it
                // again.
                rtcController = RtcEditorManager.DefaultInstance.GetController(argument.DepObj, argument.ItemId, out alreadyOpen, OpenWorkItemEditViewControllerFactory.DefaultInstance);

                //It is a null element window
                if(argument.DepObj == null)
                {
                    // Without an owning element, the controller is given the dispatcher of the
                    // thread running this callback.
                    rtcController.CurrentDispatcher = Dispatcher.CurrentDispatcher;
                }

                if(alreadyOpen)
                {
                    rtcController.ShowEditor();
                }
                else
                {
                    // New editors get their data before the tab is created, keyed by the project
                    // area's repository, ItemId and Id.
                    OpenWorkItemEditorData workItemData = new OpenWorkItemEditorData(argument.ProjectArea.Parent, argument.ItemId, argument.Id);
                    rtcController.SetEditorData(workItemData);

                    WorkItemDisplayWrapper wrapper = new WorkItemDisplayWrapper(argument.ProjectArea.Parent.ConnectionInfo.RepositoryURI, argument.ItemId,
                                                         argument.Summary, argument.Id);
                    wrapper.ViewHint = WrapperViewContext.ViewOpenWorkItem;

                    // The tab title is the type's display name plus the id, for example Task 42,
                    // shown with the type's icon.
                    rtcController.CreateTabbedEditor(argument.Type.DisplayName + " " + argument.Id, argument.Type.IconURL, wrapper);

                    // Add to the History Data
                    AddToWorkItemHistory(wrapper, argument.Id, argument.ProjectArea.Parent);
                }
            }
            catch(Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error Opening Work Item Editor" + ex.Message);
            }
        }

        /// <summary>
        /// Fetch step for the numeric-id and history entry points. It does nothing unless
        /// Repository is set and logged in, and then returns null so the callback can fall back to
        /// the web view. When the holder is incomplete, it requests summary, id, project area and
        /// type by numeric id and writes them back. It then loads editor presentation and
        /// null-value details, and returns ItemId whether or not the update reported missing
        /// attributes.
        /// </summary>
        private static string GetWorkItemByIdInfo(AttribInputHolderForOpenWorkItem argument, IProgressMonitor monitor)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "WorkItemEditorProviderUtil: Entering GetWorkItemByIdInfo");
            try
            {
                // The monitor returned here replaces the argument, so all Worked calls and
                // sub-monitors below report against this 100-unit task.
                monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.RETRIEVING_WORK_ITEM, 100);

                if(!(argument.Repository == null || argument.Repository.State != TeamRepositoryState.STATE_LOGGED_IN))
                {
                    monitor.Worked(25);
                    if(!argument.IsCompletewithInfo())
                    {
                        WorkItemDTO wi = WorkItemClient.DefaultInstance.GetWorkItemAttributes(null, argument.Id.ToString(), argument.Repository, new string[] { "summary", "id", "projectArea", "workItemType" }, new SubProgressMonitor(monitor, 25));
                        ProgressMonitorUtil.CheckCancel(monitor);
                        monitor.Worked(25);
                        // Its return value is ignored here; the holder fields it sets are what the
                        // presentation calls below read.
                        UpdateAttribInputHolderFromWorkItemDTO(wi, argument, new SubProgressMonitor(monitor, 10));
                    }
                    // Must follow the update, because the ItemId, Id and ProjectArea used here may
                    // have just been filled in by it.
                    WorkItemEditorPresentation.DefaultInstance.FetchEditorPresentationDetailsFromServer(
                                     new WorkItemWrapper(argument.Repository.ConnectionInfo.RepositoryURI, argument.ItemId, argument.Id), false, new SubProgressMonitor(monitor, 15));
                    WorkItemEditorPresentation.DefaultInstance.RetrieveNullValueDetailsFromServer(argument.ProjectArea, false, new SubProgressMonitor(monitor, 2));

                    monitor.Worked(25);
                    RTCTrace.Msg(TraceLevel.Verbose, "WorkItemEditorProviderUtil: Exiting GetWorkItemByIdInfo");
                    return argument.ItemId;
                }
            }
            finally
            {
                // Runs on every exit, including exceptions and the not-logged-in path.
                monitor.Done();
            }
            RTCTrace.Msg(TraceLevel.Verbose, "WorkItemEditorProviderUtil: Exiting GetWorkItemIdInfo with NULL Value");
            return null;
        }

        /// <summary>
        /// Fetch step for the item-id entry point, the same as GetWorkItemByIdInfo except that it
        /// requests attributes by item id and returns the update's result. That result is null when
        /// an attribute was unusable, and the empty string when the holder was already complete and
        /// no request was made.
        /// </summary>
        private static string GetWorkItemByItemIdInfo(AttribInputHolderForOpenWorkItem argument, IProgressMonitor monitor)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "WorkItemEditorProviderUtil: Entering GetWorkItemByItemIdInfo");
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.RETRIEVING_WORK_ITEM, 100);

                if(!(argument.Repository == null || argument.Repository.State != TeamRepositoryState.STATE_LOGGED_IN))
                {
                    monitor.Worked(25);
                    string id = string.Empty;
                    if(!argument.IsCompletewithInfo())
                    {
                        WorkItemDTO wi = WorkItemClient.DefaultInstance.GetWorkItemAttributes(argument.ItemId, null, argument.Repository, new string[] { "summary", "id", "projectArea", "workItemType" }, new SubProgressMonitor(monitor, 25));
                        ProgressMonitorUtil.CheckCancel(monitor);
                        id = UpdateAttribInputHolderFromWorkItemDTO(wi, argument, new SubProgressMonitor(monitor, 10));
                    }
                    WorkItemEditorPresentation.DefaultInstance.FetchEditorPresentationDetailsFromServer(
                                     new WorkItemWrapper(argument.Repository.ConnectionInfo.RepositoryURI, argument.ItemId, argument.Id), false, new SubProgressMonitor(monitor, 15));
                    WorkItemEditorPresentation.DefaultInstance.RetrieveNullValueDetailsFromServer(argument.ProjectArea, false, new SubProgressMonitor(monitor, 2));

                    monitor.Worked(25);
                    RTCTrace.Msg(TraceLevel.Verbose, "WorkItemEditorProviderUtil: Exiting GetWorkItemByItemIdInfo");
                    return id;
                }
            }
            finally
            {
                monitor.Done();
            }
            RTCTrace.Msg(TraceLevel.Verbose, "WorkItemEditorProviderUtil: Exiting GetWorkItemByItemIdInfo with NULL Value");
            return null;
        }

        /// <summary>
        /// Copies summary, numeric id, project area and work item type from the returned attributes
        /// into the holder, ignoring other keys. Project area and type icon each need a further
        /// lookup against the holder's repository, using the given monitor. Returns null for a null
        /// DTO or when id, project area or type could not be read, otherwise the DTO's item id;
        /// ItemId is copied whenever the DTO is non-null.
        /// </summary>
        private static string UpdateAttribInputHolderFromWorkItemDTO(WorkItemDTO dto, AttribInputHolderForOpenWorkItem wrapper, IProgressMonitor monitor)
        {
            if(dto == null)
            {
                return null;
            }

            AttributeEntry[] attributes = dto.Attributes;

            int ttl;
            bool incomplete = false;
            if(attributes != null && attributes.Length > 0)
            {
                for(int i = 0, length = attributes.Length; i < length; i++)
                {
                    string attrId = attributes[i].Key;

                    switch(attrId)
                    {
                        case "summary":
                            // Assumes the summary value is a ContentDTO; any other type makes this
                            // cast throw to the caller.
                            wrapper.Summary = ((ContentDTO)attributes[i].Value).Content;
                            break;
                        case "id":
                            UIItemDTO value = (UIItemDTO)attributes[i].Value;
                            // Example: an id value of "42" sets Id to 42, while "abc" or a missing
                            // value leaves Id unchanged and marks the result incomplete.
                            if(value == null)
                            {
                                incomplete = true;
                            }
                            else if(Int32.TryParse(value.Id, out ttl))
                            {
                                wrapper.Id = ttl;
                            }
                            else
                            {
                                incomplete = true;
                            }
                            break;
                        case "projectArea":
                            if(!(attributes[i].Value is UIItemDTO))
                            {
                                incomplete = true;
                                break;
                            }
                            string projectAreaItemId = ((UIItemDTO)attributes[i].Value).Id;
                            // The project area's item id string is resolved to a working copy
                            // through the process client; the holder's Repository must already be
                            // set.
                            ProjectAreaWorkingCopy projectArea = com.ibm.team.process.ProcessFactory.GetProcessClient().GetProjectAreaByUUID(wrapper.Repository, projectAreaItemId, monitor);
                            wrapper.ProjectArea = projectArea;
                            break;
                        case "workItemType":

                            if(!(attributes[i].Value is UIItemDTO))
                            {
                                incomplete = true;
                                break;
                            }

                            UIItemDTO workitemtypeItem = attributes[i].Value as UIItemDTO;

                            // The icon URL from the server is turned into an image location
                            // against the same repository before the type is built.
                            System.Uri iconURL = ImageLocationFetcher.GetImageLocation(workitemtypeItem.IconUrl, wrapper.Repository, monitor);

                            wrapper.Type = new WorkItemType(workitemtypeItem.Id, workitemtypeItem.Label, iconURL, null);
                            break;
                        default:
                            break;
                    }
                }
            }

            // Set even when incomplete, so the presentation calls that follow still have an item
            // id.
            wrapper.ItemId = dto.ItemId;
            if(incomplete)
            {
                return null;
            }
            return dto.ItemId;
        }

        /// <summary>
        /// Records a newly opened editor in history on a background runner with a hidden viewer.
        /// There is no argument and no completion callback, and any exception is only traced.
        /// </summary>
        private static void AddToWorkItemHistory(WorkItemDisplayWrapper workItem, int id, ITeamRepository repository)
        {
            HiddenProgressViewer viewer = new HiddenProgressViewer();
            OperationRunner<Object, Object> runner = new OperationRunner<Object, Object>(viewer);
            runner.IsBlocking = false;
            runner.Run(delegate(Object nullObj, IProgressMonitor monitor)
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 10);

                try
                {
                    //create Workitem Wrapper from workItemWrapper
                    WorkItemHistoryWrapper workItemWrapper = new WorkItemHistoryWrapper(workItem.WorkItemItemID,
                                                             workItem.Summary, id, repository);                   
                    
                    //raise event to add WorkItemId to History
                    WorkItemEventMediator.DefaultInstance.RaiseOnAddtoWorkItemHistoryEvent(workItemWrapper, new EventArgs());                    
                }
                catch(Exception e)
                {
                    RTCTrace.Msg(TraceLevel.Warning, " Exception while adding workitem to History" + e.Message);
                }
                finally
                {
                    monitor.Done();
                }
                return null;
            },
            null, null);
        }

        public WorkItemEditorProviderUtil()
        {
        }
    }
}
