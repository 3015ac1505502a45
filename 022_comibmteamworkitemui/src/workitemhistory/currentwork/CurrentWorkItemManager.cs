namespace com.ibm.team.workitem.ui.workitemhistory.currentwork
{
    using System;
    using System.Diagnostics;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.common;
    using com.ibm.team.workitem.common.events;
    using com.ibm.team.workitem.ui.wrappers;
    using com.ibm.team.workitem.ui.utils;
    using System.Collections.Generic;
    using com.ibm.team.workitem.rest.dto;
    using com.ibm.team.process.ui.authentication;
    using com.ibm.team.workitem.client.internalimpl;
    using System.ComponentModel;
    using com.ibm.team.workitem.ui.resources;
    using com.ibm.team.foundation.ui.util;
    using System.Web;
    using com.ibm.team.foundation.ui.operationrunner;
    using com.ibm.team.foundation.core.operationrunner;
    using System.Windows;
    using com.ibm.team.workitem.ui.workitemhistory.events;
    using WorkItemEventMediator = com.ibm.team.workitem.ui.workitemhistory.events.WorkItemEventMediator;
    using System.Windows.Threading;
    using com.ibm.team.workitem.query.rest.dto;
    using com.ibm.team.workitem.common.workflow;
    using com.ibm.team.workitem.ui.explorer.attributes;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.workitem.common;
    using com.ibm.team.foundation.ui.dragdrop;
    using System.Windows.Controls;
    using com.ibm.team.foundation.core.utils;
    using com.ibm.team.foundation.core.events;
    using com.ibm.team.foundation.preference.args;
    using com.ibm.team.foundation.core.wrappers;
    using com.ibm.team.foundation.preference.data;
    using com.ibm.team.RTC.NET.diagnostic;

    /// <summary>
    /// Singleton that keeps one current work item per repository URL in currentWorkItemsMap, plus a
    /// single CurrentWorkItem slot shown to the user. Preferences persist the map entries across
    /// sessions.
    /// </summary>
    public class CurrentWorkItemManager : INotifyPropertyChanged
    {
        private static object lockinstance = new object();
        private static CurrentWorkItemManager instance;
        
        private Dictionary<String, WorkItemHistoryWrapper> currentWorkItemsMap;
        private readonly List<WorkItemHistoryWrapper> currentList;
        private WorkItemHistoryWrapper currentWorkItem;
        private WorkItemHistoryWrapper previousCurrentWorkItem;
        private bool IsCurrentWorkOptionEnabled;
        private readonly CurrentWorkPreferenceManager persistenceManager;

        public static CurrentWorkItemManager DefaultInstance
        {
            get
            {
                // The lock makes creation happen once across threads. If the constructor throws,
                // instance stays null, null is returned, and the next access tries again.
                lock (lockinstance)
                {
                    if (instance == null)
                    {
                        try
                        {
                            instance = new CurrentWorkItemManager();
                        }
                        catch (Exception e)
                        {
                            RTCTrace.Msg(TraceLevel.Error, "CurrentWorkItemManager: Default instance could not be created. - " + e);
                        }
                    }
                }
                return instance;
            }
        }

        //Construtor
        private CurrentWorkItemManager()
        {
            persistenceManager = new CurrentWorkPreferenceManager();
            currentWorkItemsMap = new Dictionary<String, WorkItemHistoryWrapper>();
            // Persisted items are read once here. Afterwards they serve only as the fallback in
            // PopulateCurrentWorkDetails when the map has no entry for a repository.
            currentList = persistenceManager.GetCurrentWorkItems();
                     
           
            TeamPlatform.GetTeamRepositoryEventMediator().RepositoryLoggedIn += new EventHandler<RepositoryOperationEventArgs>(CurrentWorkItemManager_RepositoryLoggedIn);
            TeamPlatform.GetTeamRepositoryEventMediator().RepositoryLoggedOut += new EventHandler<RepositoryOperationEventArgs>(CurrentWorkItemManager_RepositoryLoggedOut);
            TeamPlatform.GetTeamRepositoryEventMediator().RepositoryRemoved += new EventHandler<RepositoryOperationEventArgs>(CurrentWorkItemManager_RepositoryRemoved);
            DragDropServiceUtil.DefaultInstance.RTCDropEvent += new EventHandler<RTCDragEventArgs>(CurrentWorkItemManager_RTCDropEvent);
            CoreEventsMediator.DefaultInstance.CurrentWorkPreferenceChanged += new EventHandler<EventArgs>(CurrentWorkItemManager_OnCurrentWorkPreferenceChanged);
            WorkItemEventMediator.DefaultInstance.OnWorkItemModified += new EventHandler(CurrentWorkItemManager_OnUpdateWorkItemHistory);
            // The option is read once here. After that it changes only through
            // CurrentWorkPreferenceChanged.
            IsCurrentWorkOptionEnabled = WorkItemPreferences.Instance.EnableCurrentWork;
        }

        public WorkItemHistoryWrapper CurrentWorkItem
        {
            get
            {
                return currentWorkItem;
            }
            // The setter compares with != and fires PropertyChanged only on a change.
            // previousCurrentWorkItem is updated only then, so assigning the same wrapper again
            // keeps the older previous value that RaiseCurrentWorkChangedEvents reports.
            private set
            {
                if (value != currentWorkItem)
                {
                    previousCurrentWorkItem = currentWorkItem;
                    currentWorkItem = value;
                    OnPropertyChanged("CurrentWorkItem");
                }

            }
        }

        /// <summary>
        /// Gets called when the current work item is to be raised as an event.
        /// Raises an event when the current work isnt null
        /// </summary>
        private void RaiseCurrentWorkChangedEvents()
        {
            if (currentWorkItem != null)
            {
                VisualStudioWorkItemEventMediator.DefaultInstance.RaiseOnCurrentWorkItemChangedEvent(this, currentWorkItem, previousCurrentWorkItem);
            }
        }

        /// <summary>
        /// Raises the event related to the state changed of the current work item
        /// </summary>
        /// <param name="wiWrapper">Work Item Wrapper</param>
        /// <param name="state"> State properties <see ref="CurrentWorkItemState"/></param>
        private void RaiseCurrentWorkStatusChangedEvents(WorkItemHistoryWrapper wiWrapper, CurrentWorkItemState state)
        {
            // Only states other than CURRENT are forwarded, so a caller passing CURRENT raises no
            // status event here.
            if(!state.Equals(CurrentWorkItemState.CURRENT))
                VisualStudioWorkItemEventMediator.DefaultInstance.RaiseOnCurrentWorkStatusChangedEvent(this, wiWrapper, state);
        }

        /// <summary>
        /// Gets fired when a Repository Logs in. If the current work preference is true
        /// Then we retrieve the current work item from the repository
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event args</param>
        private void CurrentWorkItemManager_RepositoryLoggedIn(object sender, RepositoryOperationEventArgs e)
        {
            try
            {
                String repo = e.repository.ConnectionInfo.RepositoryURI;
                // The repository is looked up again by URI from the team repository client rather
                // than taken from the event args.
                ITeamRepository r = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repo);
                PopulateCurrentWorkDetails(r);

            }
            catch (Exception err)
            {
                RTCTrace.Msg(TraceLevel.Error, "CurrentWorkItemManager:CurrentWorkItemManager_RepositoryLoggedIn " + err.Message);
            }
        }

        /// <summary>
        /// Updates the current work item if it was modified in the WorkItemHistory
        /// </summary>
        /// <param name="sender">Event Handler that provides the details of 
        /// the WorkItems modified in the workitemHistory</param>
        /// <param name="e">Event Arguments associated with the Event</param>
        private void CurrentWorkItemManager_OnUpdateWorkItemHistory(object sender, EventArgs e)
        {
            if (sender != null && CurrentWorkItem != null)
            {
                // The modified items travel in sender as an array. Any other sender type is
                // ignored.
                WorkItemHistoryWrapper[] changedItems = sender as WorkItemHistoryWrapper[];
                if (changedItems == null || changedItems.Length == 0)
                {
                    return;
                }
                try
                {
                    foreach (WorkItemHistoryWrapper s in changedItems)
                    {
                        // The changed wrapper replaces the current one only on a match of both
                        // ItemId and repository URL. If several entries match, the last one wins.
                        if (currentWorkItem.ItemId.Equals(s.ItemId) && currentWorkItem.RepositoryURL.Equals(s.RepositoryURL))
                        {
                            CurrentWorkItem = s;
                        }
                    }
                }
                catch (Exception ex)
                {
                    RTCTrace.Msg(TraceLevel.Error, "CurrentWorkItemManager:CurrentWorkItemManager_OnUpdateWorkItemHistory " + ex.Message);
                }
            }
        }
        
        /// <summary>
        /// Gets invoked when the repository is logged out.
        /// If the Repostory has a work Item as current work, then the events are raised
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event args</param>
        private void CurrentWorkItemManager_RepositoryLoggedOut(object sender, RepositoryOperationEventArgs e)
        {
            try
            {
                String repo = e.repository.ConnectionInfo.RepositoryURI;

                // Only the current slot is cleared. The map entry for this repository stays, so
                // the next login restores it through the map without a fetch.
                if (CurrentWorkItem != null && currentWorkItem.RepositoryURL.Equals(repo))
                {
                    RaiseCurrentWorkStatusChangedEvents(currentWorkItem, CurrentWorkItemState.CURRENT);
                    CurrentWorkItem = null;
                }
            }
            catch (Exception err)
            {
                RTCTrace.Msg(TraceLevel.Error, "CurrentWorkItemManager:CurrentWorkItemManager_RepositoryLoggedOut " + err.Message);
            }
        }

       /// <summary>
        /// Gets invoked when the repository is removed from the Repositories List
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event args</param>
        private void CurrentWorkItemManager_RepositoryRemoved(object sender, RepositoryOperationEventArgs e)
        {
            try
            {
                String repo = e.repository.ConnectionInfo.RepositoryURI;
                // Only the persisted entry is deleted. The in-memory map entry and the current
                // slot are left as they are.
                persistenceManager.DeleteCurrentEntryinPreference(repo);

            }
            catch (Exception err)
            {
                RTCTrace.Msg(TraceLevel.Error, "CurrentWorkItemManager:CurrentWorkItemManager_RepositoryRemoved " + err.Message);
            }
        }

        /// <summary>
        /// Gets fired when the current work is enabled or disabled in the options  pane. 
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event args</param>
        private void CurrentWorkItemManager_OnCurrentWorkPreferenceChanged(object sender, EventArgs e)
        {
            if (e is CurrentWorkPreferenceEventArgs)
            {
                CurrentWorkPreferenceEventArgs preferenceArgs = (CurrentWorkPreferenceEventArgs)e;
                // IsCurrentWorkEnabled may be null; null counts as disabled.
                bool IsCurrentWorkEnabled = preferenceArgs.IsCurrentWorkEnabled != null && (bool)preferenceArgs.IsCurrentWorkEnabled;
                if (IsCurrentWorkEnabled)
                {
                    // Enabling only sets the flag. Items are restored later, on the next login
                    // through PopulateCurrentWorkDetails.
                    IsCurrentWorkOptionEnabled = true;
                    return;
                }

                // Disabling clears the current slot but keeps the map, so re-enabling followed by
                // a login can restore the same items.
                IsCurrentWorkOptionEnabled = false;
                if (currentWorkItem != null)
                {
                    RaiseCurrentWorkStatusChangedEvents(currentWorkItem, CurrentWorkItemState.STATE_UNCHANGED);
                }
                CurrentWorkItem = null;
            }
        }

        /// <summary>
        /// Populates the current work Item Details
        /// </summary>
        /// <param name="repository">ITeamRepository</param>
        private void PopulateCurrentWorkDetails(ITeamRepository repository)
        {
            WorkItemHistoryWrapper item = null;
            if (IsCurrentWorkOptionEnabled)
            {

                // A map hit reuses the stored wrapper without a server fetch. It becomes current
                // only if nothing is current yet, so the first repository to log in keeps the
                // slot.
                if (currentWorkItemsMap.ContainsKey(repository.ConnectionInfo.RepositoryURI))
                {
                    if (CurrentWorkItem == null)
                    {
                        CurrentWorkItem = currentWorkItemsMap[repository.ConnectionInfo.RepositoryURI];
                    }
                    return;
                }
                else
                {
                    // Fallback to the list read from preferences at construction. The stored item
                    // is refetched and skipped if it is now resolved or closed. A skipped item
                    // never enters the map, so each later login refetches it.
                    item = currentList.Find(wiHistory => wiHistory.RepositoryURL == repository.ConnectionInfo.RepositoryURI);
                    if (item != null)
                    {
                        WorkItemDTO dto = WorkItemClient.DefaultInstance.GetWorkItem(item.ItemId, repository, true, false, false, false, null);
                        item = WorkItemWrapperUtil.GetWorkItemWrapper(dto, item, repository, null);
                        if (!IsWorkItemStateResolved(item))
                        {
                            // Add cannot hit a duplicate key here: the ContainsKey check above
                            // used the same URI that Find matched on.
                            currentWorkItemsMap.Add(item.RepositoryURL, item);
                            if (CurrentWorkItem == null)
                            {
                                CurrentWorkItem = item;
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Saves the Current work Item to the Preference File
        /// </summary>
        /// <param name="wiWrapper">WorkItemWrapper</param>
        private void SaveCurrentWorkPreferences(WorkItemHistoryWrapper wiWrapper)
        {
            // Despite the name, this deletes the persisted entry for the wrapper rather than
            // storing anything.
            persistenceManager.DeleteCurrentEntryinPreference(wiWrapper);
        }

        /// <summary>
        /// Method parses the Current Work Items List to save 
        /// the items to the persistence file
        /// </summary>
        private void SaveCurrentWorkPreferences()
        {
            // Every map entry is written, one per repository, not only the wrapper that changed.
            Dictionary<String, WorkItemHistoryWrapper>.ValueCollection collection = currentWorkItemsMap.Values;
            foreach(WorkItemHistoryWrapper each in collection)
            {
                persistenceManager.StoreCurrentWorkItemEntry(each);
            }
        }

        /// <summary>
        /// Gets invoked on each modifcation of the work Item
        /// </summary>
        /// <param name="item">WorkItemWrapper</param>
        /// <param name="repository">Team Repository</param>
        /// <returns>Updated WorkItemWrapper</returns>
        private WorkItemHistoryWrapper UpdateWorkItemWrapper(WorkItemHistoryWrapper item, ITeamRepository repository)
        {
            WorkItemDTO dto = WorkItemClient.DefaultInstance.GetWorkItem(item.ItemId, repository, true, false, false, false, null);
            return WorkItemWrapperUtil.GetWorkItemWrapper(dto, item, repository, null);
        }

        /// <summary>
        /// Initializes the Current work item for the repositories that are
        /// logged in it.
        /// </summary>
        /// <returns> WorkItemWrapper</returns>
        private WorkItemHistoryWrapper GetCurrentWorkItem(ITeamRepository repository)
        {
            // An entry is returned only for a logged-in repository. Otherwise the result is null
            // even when the map holds an item.
            if (repository != null && repository.State == TeamRepositoryState.STATE_LOGGED_IN && currentWorkItemsMap.Count > 0 && currentWorkItemsMap.ContainsKey(repository.ConnectionInfo.RepositoryURI))
            {
                return currentWorkItemsMap[repository.ConnectionInfo.RepositoryURI];
            }
            return null;
        }

        /// <summary>
        /// Removes the Current work Item from the persistence storage
        /// </summary>
        /// <param name="wiWrapper">WorkItemWrapper</param>
        private void RemoveCurrentWorkItem(WorkItemHistoryWrapper wiWrapper)
        {
            if (IsCurrentWorkOptionEnabled && wiWrapper != null)
            {
                // The map entry for the repository is dropped whatever item it held. The current
                // slot is cleared only when both repository and ItemId match.
                if (currentWorkItemsMap.ContainsKey(wiWrapper.RepositoryURL))
                {
                    currentWorkItemsMap.Remove(wiWrapper.RepositoryURL);
                }
                if (CurrentWorkItem != null && CurrentWorkItem.RepositoryURL.Equals(wiWrapper.RepositoryURL) && CurrentWorkItem.ItemId.Equals(wiWrapper.ItemId))
                {
                    CurrentWorkItem = null;
                }
                SaveCurrentWorkPreferences(wiWrapper);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This method set's the Work Item as current Work
        /// </summary>
        /// <param name="wiWrapper">Work Item</param>
        internal void AddasCurrentWorkItem(WorkItemHistoryWrapper wiWrapper)
        {
            if (IsCurrentWorkOptionEnabled)
            {
                // With a null wrapper this clears the current slot but leaves the map and
                // preferences untouched. RaiseCurrentWorkChangedEvents then raises nothing.
                CurrentWorkItem = wiWrapper;
                if (wiWrapper != null)
                {
                    // Removing before Add avoids the exception Dictionary.Add throws on a
                    // duplicate key and keeps one entry per repository URL.
                    if (currentWorkItemsMap.ContainsKey(wiWrapper.RepositoryURL))
                    {
                        currentWorkItemsMap.Remove(wiWrapper.RepositoryURL);
                    }
                    currentWorkItemsMap.Add(wiWrapper.RepositoryURL, wiWrapper);
                    SaveCurrentWorkPreferences();
                }
                RaiseCurrentWorkChangedEvents();
            }
        }
        
        /// <summary>
        /// This method updates the changed Work Item if the Item
        /// is the current work Item
        /// </summary>
        /// <param name="wiWrapper">Work Item Wrapper</param>
        internal void ValidateAndDeactivateCurrentWork(WorkItemHistoryWrapper wiWrapper)
        {
            // Both ItemId and repository URL must match, since the same ItemId string is not
            // assumed unique across repositories.
            if ( IsCurrentWorkOptionEnabled && wiWrapper != null && currentWorkItem != null && wiWrapper.ItemId.Equals(currentWorkItem.ItemId) && wiWrapper.RepositoryURL.Equals(currentWorkItem.RepositoryURL))
            {
                // The status event is raised before removal, while the item is still current, so
                // listeners still see it as current. The history update comes last, after the slot
                // is cleared.
                RaiseCurrentWorkStatusChangedEvents(wiWrapper, CurrentWorkItemState.STATE_UNCHANGED);
                RemoveCurrentWorkItem(wiWrapper);
                WorkItemEventMediator.DefaultInstance.RaiseOnUpdateWorkItemHistoryEvent(wiWrapper, new EventArgs());
            }
        }
        
        /// <summary>
        /// Returns the display string of the current work Item Display
        /// </summary>
        /// <returns>Current WorkItem Id, WorkItem Summary</returns>
        internal string GetCurrentWorkDisplayString()
        {
            string details = null;
            // A disabled option takes priority over any current item, so the not-enabled text is
            // shown even if an item is still set.
            if (IsCurrentWorkOptionEnabled)
            {
                if (CurrentWorkItem != null)
                {
                    // The summary may contain HTML. It is converted to text and its entities
                    // decoded, then shown after the id and the COLON resource.
                    details = CurrentWorkItem.Id + WorkItemUIResources.COLON + HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(CurrentWorkItem.Summary));
                }
                else
                {
                    details = WorkItemUIResources.Current_WorkItem_No_Current;
                }
            }
            else
            {
                details = WorkItemUIResources.Current_WorkItem_Option_NotEnabled;
            }
            return details;
        }

        /// <summary>
        /// Method runs the Operation Runner task of selecting recent WorkItems
        /// </summary>
        internal void SetCurrentWorkItemOperation(WorkItemHistoryWrapper wiWrapper, ITeamRepository repository)
        {
            if (IsCurrentWorkOptionEnabled)
            {
                // Dispatcher.CurrentDispatcher belongs to the calling thread, and WPF creates a
                // new dispatcher for a thread that has none. This call therefore has to come from
                // the UI thread.
                IProgressViewer viewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, WorkItemUIResources.CurrentWorkItem_SetCurrent);
                OperationRunner<WorkItemHistoryWrapper, Object> runner = new OperationRunner<WorkItemHistoryWrapper, Object>(viewer);
                // This is the first of two background stages. This stage refreshes the item
                // details, the completion callback asks about ownership, and
                // StartCurrentWorkItemOperation then saves.
                runner.Run(GetDetailsForSelected, wiWrapper, WorkerCompletedSetCurrentWorkItem);
            }
        }

        /// <summary>
        /// Method that calls the work item manager to pull the details from the Repository
        /// </summary>
        /// <param name="wiWrapper">wiwrapper for which the details have to be pulled</param>
        /// <param name="monitor">Progress Monitor</param>
        /// <returns>Workitem Dto</returns>
        private Object GetDetailsForSelected(WorkItemHistoryWrapper wiWrapper, IProgressMonitor monitor)
        {
            // 100 units of work, split into 50 for the fetch and 50 for the wrapper refresh. The
            // result is always null. An exception reaches the completion callback as its error
            // argument, and finally still ends the monitor.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.Current_WorkItem_Start_Working, 100);
            try
            {
                ITeamRepository repository = RepositoryConnectionUtils.ValidateRepositoryConnection(null, wiWrapper.RepositoryURL);
                WorkItemDTO dto = WorkItemClient.DefaultInstance.GetWorkItem(wiWrapper.ItemId, repository, true, false, false, false, new SubProgressMonitor(monitor, 50));
                monitor.Worked(50);
                wiWrapper = WorkItemWrapperUtil.GetWorkItemWrapper(dto, wiWrapper, repository, new SubProgressMonitor(monitor, 50));
            }
            finally
            {
                monitor.Done();
            }
            return null;
        }

        /// <summary>
        /// Method that gets invoked on completion of the WorkItem detail retrieval operation
        /// If the Operation is cancelled, no updation of UI takes place
        /// If the operation is an error, then error message is shown.
        /// On successful retreieval of WorkItem Details, updates the UI.
        /// </summary>
        /// <param name="wiWrapper">wiwrapper for work item</param>
        /// <param name="arg2">return value of the operation-not used</param>
        /// <param name="isCanceled">flag to mark if the operation is cancelled</param>
        /// <param name="error">error object to pull error messages if any</param>
        private void WorkerCompletedSetCurrentWorkItem(WorkItemHistoryWrapper wiWrapper, Object arg2, bool isCanceled, Exception error)
        {
            // isCanceled may be true if the progress monitor cancels the operation
            if (isCanceled)
                return;

            // check for error that may have occurred establishing the required number of command runners
            if (error != null)
            {
                // The inner exception message is preferred for the user. Without one, the generic
                // attribute-retrieval message is shown.
                ExceptionHandler.Handle(WorkItemUIResources.CurrentWorkItem_SetCurrent, (error.InnerException != null ? error.InnerException.Message : WorkItemUIResources.LightweightWorkItemEditor_ERROR_RETRIEVING_ATTRIBUTES), error);
                RTCTrace.Msg(TraceLevel.Warning, WorkItemUIResources.LightweightWorkItemEditor_ERROR_RETRIEVING_ATTRIBUTES);
                RTCTrace.Msg(TraceLevel.Warning, error.Message);
                return;
            }
            try
            {
                ITeamRepository repository = RepositoryConnectionUtils.ValidateRepositoryConnection(null, wiWrapper.RepositoryURL);
                // A No answer, or no logged-in contributor, ends the operation without making the
                // item current.
                bool changeRequired = ConfirmChangeOwnerState(wiWrapper, repository);
                if (changeRequired)
                {
                    StartCurrentWorkItemOperation(wiWrapper);
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, "CurrentWorkItemManager::WorkerCompletedSetCurrentWorkItem: error " + e);
            }
        }

        /// <summary>
        /// Performs the process for the selected Work Item to become the current Work Item
        /// </summary>
        /// <param name="wiWrapper">Work Item Wrapper</param>
        private void StartCurrentWorkItemOperation(WorkItemHistoryWrapper wiWrapper)
        {
            IProgressViewer viewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, WorkItemUIResources.Current_WorkItem_Start_Working);
            OperationRunner<WorkItemHistoryWrapper, WorkItemDTO> runner = new OperationRunner<WorkItemHistoryWrapper, WorkItemDTO>(viewer);
            runner.Run(SaveWorkItem, wiWrapper, SetCurrentWorkItem);
        }

        /// <summary>
        /// Saves the Work Item as a operation in the background
        /// </summary>
        /// <param name="wiWrapper">Work Item Wrapper</param>
        /// <param name="monitor">Progress Monitor</param>
        /// <returns>Output as a Work Item DTO object</returns>
        private WorkItemDTO SaveWorkItem(WorkItemHistoryWrapper wiWrapper, IProgressMonitor monitor)
        {
            // 10 units in total, with each SubProgressMonitor below taking 10 of them.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.Current_WorkItem_Start_Working, 10);
            ITeamRepository repository = RepositoryConnectionUtils.ValidateRepositoryConnection(null, wiWrapper.RepositoryURL);
            WorkItemDTO dto = null;
            try
            {
                // Exactly one id is edited, so only the first report is read below.
                String[] ids = new String[] { wiWrapper.ItemId };

                WorkItemDTO obj = WorkItemClient.DefaultInstance.GetWorkItem(wiWrapper.ItemId, repository, true, false, false, false, new SubProgressMonitor(monitor, 10));
                wiWrapper = WorkItemWrapperUtil.GetWorkItemWrapper(obj, wiWrapper, repository, monitor);
                OperationReportDTO[] resultsBulk = null;

                Dictionary<string, string> valuesMap = GetOwnerStartWorkingActionValues(wiWrapper, repository);
                // The key and value arrays are filled in one pass so that the same index pairs
                // each attribute with its value.
                string[] valueMapKeys = new string[valuesMap.Keys.Count];
                string[] valueMapVals = new string[valuesMap.Values.Count];

                int i = 0;
                foreach (string key in valuesMap.Keys)
                {
                    valueMapKeys[i] = key;
                    valueMapVals[i] = valuesMap[key];
                    ++i;
                }
                // When the map is empty, no bulk edit is sent. That happens when the user already
                // owns the item or no contributor is found. resultsBulk stays null, null is
                // returned, and SetCurrentWorkItem still makes the item current because no error
                // was raised.
                if (i > 0)
                {
                        resultsBulk = WorkItemClient.DefaultInstance.BulkEditWorkItems(ids, valueMapKeys, valueMapVals, repository, monitor);
                }
                if (resultsBulk != null && resultsBulk.Length > 0)
                {
                    OperationReportDTO report = resultsBulk[0];
                    // Only a report whose Severity is not 4 triggers the refetch and returns the
                    // new DTO. With severity 4, or with no report, the method falls through and
                    // returns null.
                    if (report.Severity != 4)
                    {
                        // The item is refetched so the returned DTO reflects the owner edit.
                        obj = WorkItemClient.DefaultInstance.GetWorkItem(report.WorkItem.ItemId, repository, true, false, false, false, new SubProgressMonitor(monitor, 10));
                        wiWrapper = WorkItemWrapperUtil.GetWorkItemWrapper(obj, wiWrapper, repository, monitor);
                        return obj;
                    }
                    else
                    {
                        monitor.Worked(10);
                    }
                }
            }
            finally
            {
                monitor.Done();
            }

            return dto;
        }

        private String GetReopenActionID(WorkItemHistoryWrapper wiWrapper)
        {
            if (wiWrapper.State != null && wiWrapper.State.Identifier != null)
            {
                UIItemDTO[] items = WorkItemClient.DefaultInstance.GetValues(wiWrapper.ProjectArea, wiWrapper.Type.Identifier, "actionValues", null, null, wiWrapper.State.Identifier, null, null);
                if (items != null && items.Length > 0)
                {
                    foreach (UIItemDTO each in items)
                    {
                        String id = each.Id;
                        // The id is matched first, then the label. Both use a case-insensitive
                        // "ReOpen" suffix with the current culture. The first match wins, and null
                        // comes back when the state is missing or nothing matches.
                        if (id.EndsWith("ReOpen", true, null))
                        {
                            return each.Id;
                        }
                        else if (each.Label.EndsWith("ReOpen", true, null))
                        {
                            return each.Id;
                        }
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Once the modifcation of the work Item is successul, the UI is updated.
        /// </summary>
        /// <param name="wiWrapper">WorkItem Wrapper</param>
        /// <param name="workItem">WorkItem DTO</param>
        /// <param name="isCanceled">Flag Status for the progress Bar</param>
        /// <param name="error">Exception Object</param>
        private void SetCurrentWorkItem(WorkItemHistoryWrapper wiWrapper, WorkItemDTO workItem, bool isCanceled, Exception error)
        {
            // isCanceled may be true if the progress monitor cancels the operation
            if (isCanceled)
                return;

            // check for error that may have occurred establishing the required number of command runners
            if (error != null)
            {
                ExceptionHandler.Handle(WorkItemUIResources.CurrentWorkItem_SetCurrent, (error.InnerException != null ? error.InnerException.Message : WorkItemUIResources.LightweightWorkItemEditor_ERROR_RETRIEVING_ATTRIBUTES), error);
                RTCTrace.Msg(TraceLevel.Warning, WorkItemUIResources.LightweightWorkItemEditor_ERROR_RETRIEVING_ATTRIBUTES);
                RTCTrace.Msg(TraceLevel.Warning, error.Message);
                return;
            }
            try
            {
                // AddasCurrentWorkItem does nothing if the option was disabled while the operation
                // ran. The history event is raised regardless.
                AddasCurrentWorkItem(wiWrapper);
                WorkItemEventMediator.DefaultInstance.RaiseOnUpdateWorkItemHistoryEvent(wiWrapper, new EventArgs());                
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "StartCurrentWorkItemBinding::SetCurrentWorkItem: error " + e);
            }
        }

        /// <summary>
        /// Gets invoked to obtain the parameters for the owner change during the start working action
        /// </summary>
        /// <param name="wiWrapper">wiWrapper</param>
        /// <param name="repository">repository</param>
        /// <returns>Returns the list of owner change parameters in a Dictionary</returns>
        private Dictionary<String, String> GetOwnerStartWorkingActionValues(WorkItemHistoryWrapper wiWrapper, ITeamRepository repository)
        {
            Dictionary<String, String> valuesMap = new Dictionary<String, String>();
            com.ibm.team.repository.client.ITeamRepositoryClient repositoryClient = TeamPlatform.GetTeamRepositoryClient();

            com.ibm.team.repository.Contributor currentLoggedInContributor = repositoryClient.GetCurrentLoggedInContributor(repository);
            // With no contributor the id is empty. Owner is then only added when a contributor
            // exists, so the map may come back empty.
            String currentContributorId = currentLoggedInContributor != null ? currentLoggedInContributor.ItemId : String.Empty;

            bool isCurrentUser = currentContributorId == wiWrapper.OwnerItemId;

            if (!isCurrentUser)
            {
                if (currentLoggedInContributor != null)
                {
                    valuesMap.Add("owner", currentLoggedInContributor.ItemId);
                }
            }
            return valuesMap;
        }

        /// <summary>
        /// Confirms from the user if he wants to change the owner state during the Start Work Action.
        /// </summary>
        /// <param name="wiWrapper">wiwrapper</param>
        /// <param name="repository">rerpository</param>
        /// <returns>true if customer wants to change, false if he doesnt</returns>
        private bool ConfirmChangeOwnerState(WorkItemHistoryWrapper wiWrapper, ITeamRepository repository)
        {
            bool changeReason = false;
            com.ibm.team.repository.client.ITeamRepositoryClient repositoryClient = TeamPlatform.GetTeamRepositoryClient();

            com.ibm.team.repository.Contributor currentLoggedInContributor = repositoryClient.GetCurrentLoggedInContributor(repository);
            String currentContributorId = currentLoggedInContributor != null ? currentLoggedInContributor.ItemId : String.Empty;

            // Without a logged-in contributor there is no one to own the item, so start-work is
            // refused without a dialog.
            if(string.IsNullOrEmpty(currentContributorId))
                return false;

            bool isCurrentUser = currentContributorId == wiWrapper.OwnerItemId;

            if (!isCurrentUser)
            {
                //Show Dialog here.
                String msg = String.Format(WorkItemUIResources.Current_WorkItem_Request_StartWorking_Message, wiWrapper.Id);
                msg += WorkItemUIResources.Single_Space;
                String suffixMsg = msg + WorkItemUIResources.Current_WorkItem_Request_OwnerAssign_Message;
                // No is the default button, so dismissing the dialog does not change the owner.
                MessageBoxResult res = MessageDialog.YesNo(WorkItemUIResources.CurrentWorkItem_SetCurrent, suffixMsg, MessageBoxResult.No);
                if (res == MessageBoxResult.Yes)
                {
                    changeReason = true;
                }
            }
            else
            {
                changeReason = true;
            }
            return changeReason;
        }

        /// <summary>
        /// Checks if the state of the current WorkItem is closed or resolved
        /// </summary>
        /// <param name="wiWrapper">WorkItem wrapper</param>
        /// <returns>true is state is resolved or closed</returns>
        private bool IsWorkItemStateResolved(WorkItemHistoryWrapper wiWrapper)
        {
            if (wiWrapper == null)
                return false;
            // && binds tighter than ||, so this is true either when the state group is positive
            // and equals CLOSED_STATES, or when the item has any resolution identifier at all,
            // whatever its state.
            if(wiWrapper.State != null && wiWrapper.State.StateGroup > 0 && wiWrapper.State.StateGroup.Equals(WorkFlowInfo.CLOSED_STATES) || (wiWrapper.Resolution != null && wiWrapper.Resolution.Identifier != null))
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Gets invoked when an object is dragged and dropped into the Current work area
        /// </summary>
        /// <param name="sender">Object(Grid type) on which the drop is made</param>
        /// <param name="e">RTCDragEventArgs - RTC Drag Event Object</param>
        private void CurrentWorkItemManager_RTCDropEvent(object sender, RTCDragEventArgs e)
        {
            DragObjectSourceView activeObject = e.DragSourceSourceView;
            // Only drops from the work item view are handled, and only while the option is
            // enabled. The sender must be a Grid because it is passed to
            // ValidateRepositoryConnection.
            if (DragObjectSourceView.VIEW_WORKITEM.Equals(activeObject) && IsCurrentWorkOptionEnabled)
            {
                Grid grid = sender as Grid;
                if (grid == null)
                {
                    return;
                }
                Object data = e.DragEventArgs.Data.GetData("RTCDragDataFormat");
                WorkItemDragObject witem = data as WorkItemDragObject;
                if (witem != null)
                {
                    String itemId = witem.ItemId;
                    String repositoryURL = witem.RepositoryURL;
                    ITeamRepository repository = RepositoryConnectionUtils.ValidateRepositoryConnection(grid, repositoryURL);
                    // Drops for a repository that is not logged in are ignored.
                    if (repository != null && repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        try
                        {
                            // The wrapper is built only from drag data. Full details are fetched
                            // by SetCurrentWorkItemOperation.
                            WorkItemHistoryWrapper dWrapper = new WorkItemHistoryWrapper(repositoryURL, itemId, witem.Description, witem.Id, repository);
                            SetCurrentWorkItemOperation(dWrapper, repository);
                        }
                        catch (Exception ex)
                        {
                            RTCTrace.Msg(TraceLevel.Error, "CurrentWorkItemManager: Error on Object Drop - " + ex );
                        }
                    }
                }
            }
        }
        
    }

}
