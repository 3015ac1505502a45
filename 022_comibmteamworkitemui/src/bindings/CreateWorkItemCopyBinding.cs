/*
 * Backs the duplicate-work-item command with WPF command handlers. The command is enabled only
 * when the menu item's parameter is a work item display wrapper whose repository is found and
 * logged in. On execute, a background operation runs behind a progress dialog. It loads the source
 * work item, its project area and type, the project's work item types and a blank new work item of
 * the same type, whose attribute values fill the shared default-value map. Each source attribute
 * of a supported type with an acceptable value becomes a list entry, checked when it differs from
 * that default. The completion callback then shows the copy wizard and, if it finishes, opens a
 * tabbed editor seeded with the source wrapper and the chosen attributes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.repository.common;
using com.ibm.team.repository.dtos;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.wizards.createworkitemcopy;
using com.ibm.team.workitem.ui.wrappers;
using System.Linq;

namespace com.ibm.team.workitem.ui.bindings
{
	public class CreateWorkItemCopyBinding : CommandBinding
    {
		/// <summary>
		/// Attribute key to the value a freshly created work item of the source type carries.
		/// SetDefaultValues clears and refills it on each run, and the attribute loop reads it to
		/// decide whether an entry starts checked. A key missing here means the template held no
		/// Value for that attribute.
		/// </summary>
		private readonly Dictionary<string, Value> propertyToDefaultValueMap = new Dictionary<string, Value>();

		public CreateWorkItemCopyBinding()
		{
			Command = com.ibm.team.workitem.ui.commands.WorkItemCommands.CreateWorkItemCopy;
			Executed += OnCreateWorkItemCopyExecute;
			CanExecute += OnCreateWorkItemCopyCanExecute;
		}

		/// <summary>
		/// Disabled unless the sender is a MenuItem whose CommandParameter is a
		/// WorkItemDisplayWrapper, and the repository for its URL exists and is logged in.
		/// </summary>
		private void OnCreateWorkItemCopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Set to false first so that every early return leaves the command disabled.
			e.CanExecute = false;
			MenuItem menuItem = sender as MenuItem;
			if (menuItem == null)
				return;

			WorkItemDisplayWrapper wrapper = menuItem.CommandParameter as WorkItemDisplayWrapper;
			if (wrapper == null)
				return;

			ITeamRepository repo = com.ibm.team.repository.client.internalimpl.TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);
			e.CanExecute = repo != null && repo.State == TeamRepositoryState.STATE_LOGGED_IN;
		}

		/// <summary>
		/// Repeats the CanExecute conditions when the command actually runs. If any of them fails,
		/// nothing happens and no progress dialog appears.
		/// </summary>
		private void OnCreateWorkItemCopyExecute(object sender, ExecutedRoutedEventArgs e)
		{
			if (sender is MenuItem)
			{
				MenuItem menuItem = sender as MenuItem;
				WorkItemDisplayWrapper wrapper = menuItem.CommandParameter as WorkItemDisplayWrapper;
				if (wrapper == null)
					return;

				ITeamRepository repo = com.ibm.team.repository.client.internalimpl.TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);
				if (repo != null && repo.State == com.ibm.team.repository.common.TeamRepositoryState.STATE_LOGGED_IN)
				{
					GetDetailsAndShowWizard(sender as DependencyObject, wrapper);
				}
			}
		}

		/// <summary>
		/// The input array holds the wrapper at index 0 and the parent element at index 1. Both the
		/// operation and the completion callback read these entries by position.
		/// </summary>
		private void GetDetailsAndShowWizard(DependencyObject parent, WorkItemDisplayWrapper wrapper)
		{
			IProgressViewer viewer = new ProgressMonitorDialog(parent, com.ibm.team.workitem.ui.resources.WorkItemUIResources.DuplicateWorkItem_ContextMenu);
			OperationRunner<object[], CreateWorkItemCopyWizardData> operationRunner = new OperationRunner<object[], CreateWorkItemCopyWizardData>(viewer);

			operationRunner.Run(GetDetailsAndShowWizardOperation, new object[] { wrapper, parent }, GetDetailsAndShowWizardCompleted);
		}

		/// <summary>
		/// Runs in the operation runner and returns null when the wrapper, the login, the source
		/// work item, its project area or its type is missing. The completion callback treats a
		/// null result as nothing to show.
		/// </summary>
		private CreateWorkItemCopyWizardData GetDetailsAndShowWizardOperation(object[] inputObject, IProgressMonitor monitor)
		{
			// Declares 100 units of work. Early exits report Worked(100) or Worked(75) before
			// returning, and the finally block calls Done on every path, including exceptions.
			monitor = ProgressMonitorUtil.BeginWork(monitor, com.ibm.team.workitem.ui.resources.WorkItemUIResources.RETRIEVING_WORK_ITEM, 100);
			try
			{
				RTCTrace.Msg(TraceLevel.Verbose, "CreateWorkItemCopyBinding: Entering GetDetailsAndShowWizardOperation");
				
				WorkItemDisplayWrapper wrapper = inputObject[0] as WorkItemDisplayWrapper;
                if (wrapper == null)
                {
					monitor.Worked(100);
					RTCTrace.Msg(TraceLevel.Verbose, "Exiting operation as wrapper is null. from CreateWorkItemCopyBinding:GetDetailsAndShowWizardOperation");
					return null;
                }

				ITeamRepository repo = com.ibm.team.repository.client.internalimpl.TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);
				if (repo == null || repo.State != TeamRepositoryState.STATE_LOGGED_IN)
                {
					monitor.Worked(100);
					RTCTrace.Msg(TraceLevel.Verbose, "Exiting operation as repository is not in login state. from CreateWorkItemCopyBinding:GetDetailsAndShowWizardOperation");
					return null;
                }
				
				CreateWorkItemCopyWizardData returnData = new CreateWorkItemCopyWizardData();
               
				monitor.Worked(5);
				// Loads the source work item. Its Attributes are the key/value pairs scanned for
				// the project area, the type and the copy candidates.
				rest.dto.WorkItemDTO workingCopy = com.ibm.team.workitem.client.internalimpl.WorkItemClient.DefaultInstance.GetWorkItem(wrapper.WorkItemItemID, repo, true, false,false,false, new SubProgressMonitor(monitor, 10));
				
				if (workingCopy == null || workingCopy.Attributes == null)
				{
					monitor.Worked(100);
					RTCTrace.Msg(TraceLevel.Verbose, "Exiting operation as no source information available. from CreateWorkItemCopyBinding:GetDetailsAndShowWizardOperation");
					return null;
				}

				var sourceAttributesAndValues = workingCopy.Attributes;
				// The project area comes from the source's "projectArea" attribute as a UIItemDTO,
				// and its Id is used as the UUID for the lookup.
				var sourceProjectAreaId = GetProjectAreaId(workingCopy);
				if (sourceProjectAreaId != null)
				{
                    returnData.ProjectArea = ProcessClient.GetInstance().GetProjectAreaByUUID(repo, sourceProjectAreaId.Id, new SubProgressMonitor(monitor, 10));                    
				}
 
				// Also reached with no lookup at all when the source has no "projectArea"
				// attribute of that type.
				if (returnData.ProjectArea == null)
				{
					monitor.Worked(75);
					RTCTrace.Msg(TraceLevel.Verbose, "Exiting operation as no source project area or type information available: CreateWorkItemCopyBinding:GetDetailsAndShowWizardOperation");
					return null;
				}

				// The type is built from the source's own "workItemType" attribute, so the wizard
				// starts on the source's type rather than on an entry from the type list fetched
				// below.
				returnData.CurrentSeletedType = GetType(workingCopy, returnData.ProjectArea, new SubProgressMonitor(monitor, 1));
				
				if (returnData.CurrentSeletedType == null)
                {
					monitor.Worked(75);
					RTCTrace.Msg(TraceLevel.Verbose, "Exiting operation as no source project area or type information available: CreateWorkItemCopyBinding:GetDetailsAndShowWizardOperation");
					return null;
                }

				if (returnData.ProjectArea != null && !string.IsNullOrEmpty(returnData.CurrentSeletedType.Identifier))
				{
					WorkItemEditorPresentation.DefaultInstance.FetchEditorPresentationDetailsFromServer(returnData.ProjectArea, returnData.CurrentSeletedType.Identifier, false, new SubProgressMonitor(monitor, 10));
				}

				// ensure null value editor presentation elements have been loaded, so that default values can be set below
				if (returnData.ProjectArea != null)
				{
					WorkItemEditorPresentation.DefaultInstance.RetrieveNullValueDetailsFromServer(returnData.ProjectArea, false, new SubProgressMonitor(monitor, 10));
				}

                

				monitor.Worked(15);

				// Checks for cancellation before the remaining server calls.
				ProgressMonitorUtil.CheckCancel(monitor);

				// Requests every value of the workItemType attribute. Only a result of exactly one
				// item set is used; any other count leaves typesList empty.
				rest.dto.UIItemSetDTO[] allValuesSessions = com.ibm.team.workitem.client.internalimpl.WorkItemClient.DefaultInstance.GetAllValues(returnData.ProjectArea, null, new[] { "workItemType" }, true, new SubProgressMonitor(monitor, 10));
				List<WorkItemType> typesList = new List<WorkItemType>();

				if (allValuesSessions != null && allValuesSessions.Length == 1)
				{
					var nativeTypes = allValuesSessions[0].UiItems;
					if (nativeTypes != null && nativeTypes.Length > 0)
					{
						for (var i = 0; i < nativeTypes.Length; i++)
						{
							// Each type's icon URL is resolved to an image location through the
							// same monitor.
							var imageLocation = ImageLocationFetcher.GetImageLocation(nativeTypes[i].IconUrl, repo, monitor);
							var workItemType = new WorkItemType(nativeTypes[i].Id, nativeTypes[i].Label, imageLocation, returnData.ProjectArea);

							typesList.Add(workItemType);
						}
					}
				}

				returnData.TypesList = typesList;
				// Fetches a new, unsaved work item of the source type. Its attribute values become
				// the defaults, so SetDefaultValues must run before the loop below reads
				// propertyToDefaultValueMap.
				var newWorkItemTemplate = com.ibm.team.workitem.client.internalimpl.WorkItemClient.DefaultInstance.GetNewWorkItem(returnData.ProjectArea, returnData.CurrentSeletedType.Identifier, new SubProgressMonitor(monitor, 10));

				SetDefaultValues(newWorkItemTemplate);

				// The attribute tree supplies the Id, Label and NullValue of each attribute. A
				// source attribute with no matching tree entry is never listed.
				workitem.query.rest.dto.AttributeDTO[] allAttributes = com.ibm.team.workitem.client.internalimpl.WorkItemClient.DefaultInstance.GetAttributeTree(returnData.ProjectArea, null, new SubProgressMonitor(monitor, 10));
				List<AttributeListItem> attributesList = new List<AttributeListItem>();

				if (allAttributes != null)
				{
					List<workitem.query.rest.dto.AttributeDTO> list = allAttributes.ToList();
					// Predefined keys of a supported kind only need a matching tree entry. Other
					// keys also need a template default and a supported custom type. In both cases
					// the value must pass IsAcceptableTargetValue. Example: the source owner is
					// contributor "u1" and the template default is "u0", so the entry is listed
					// and checked; if both were "u0", it would be listed unchecked.
					foreach (AttributeEntry attributeEntry in sourceAttributesAndValues)
					{
						// Matches the tree entry whose Id equals the source key; the result is
						// null when the tree has no such attribute.
						workitem.query.rest.dto.AttributeDTO attributeDTO = list.Find(a => a.Id == attributeEntry.Key);
						if (SelectAttributesForWorkItemCopyUtil.IsSupportedPredefinedAttributeType(attributeEntry.Key) && attributeDTO != null)
						{
							if (IsAcceptableTargetValue(attributeEntry.Value, attributeDTO))
							{
								// With no template default for the key, the attribute is still
								// listed but starts unchecked.
								if (propertyToDefaultValueMap.ContainsKey(attributeEntry.Key) && IsNonDefaultValue(attributeEntry.Value, propertyToDefaultValueMap[attributeEntry.Key]))
								{
									attributesList.Add(new AttributeListItem { AttributeId = attributeDTO.Id, DisplayLabel = attributeDTO.Label, IsChecked = true });
								}
								else
								{
									attributesList.Add(new AttributeListItem { AttributeId = attributeDTO.Id, DisplayLabel = attributeDTO.Label, IsChecked = false });
								}
							}
						}
						else if (propertyToDefaultValueMap.ContainsKey(attributeEntry.Key) && attributeDTO != null && SelectAttributesForWorkItemCopyUtil.IsSupportedCustomAttributeType(attributeDTO))
						{
							if (IsAcceptableTargetValue(attributeEntry.Value, attributeDTO))
							{
								if (propertyToDefaultValueMap.ContainsKey(attributeEntry.Key) && IsNonDefaultValue(attributeEntry.Value, propertyToDefaultValueMap[attributeEntry.Key]))
								{
									attributesList.Add(new AttributeListItem { AttributeId = attributeDTO.Id, DisplayLabel = attributeDTO.Label, IsChecked = true });
								}
								else
								{
									attributesList.Add(new AttributeListItem { AttributeId = attributeDTO.Id, DisplayLabel = attributeDTO.Label, IsChecked = false });
								}
							}
						}
					}
				}

				returnData.Attributes = attributesList;
				monitor.Worked(10);
				RTCTrace.Msg(TraceLevel.Verbose, "CreateWorkItemCopyBinding: Exiting GetDetailsAndShowWizardOperation");
				return returnData;
			}
			finally
			{
				monitor.Done();
			}
		}

		/// <summary>
		/// Reduces each side to a string: ContentDTO gives Content, ContributorDTO gives Id,
		/// WorkItemDTO gives ItemId and UIItemDTO gives Label. The target side also accepts a plain
		/// string. Unrecognised types reduce to the empty string, so two unrecognised values
		/// compare equal and the result is false. Example: target label "High" against default
		/// label "Medium" gives true.
		/// </summary>
		private bool IsNonDefaultValue(object targetValue, Value defaultValue)
		{
			// A null on either side returns false, so a missing value never pre-checks an
			// attribute.
			if (targetValue == null || defaultValue == null)
				return false;

			string targetId = string.Empty;
			string defaultId = string.Empty;

			if (targetValue is ContentDTO)
			{
				targetId = (targetValue as ContentDTO).Content;
			}
			else if (targetValue is ContributorDTO)
			{
				targetId = (targetValue as ContributorDTO).Id;
			}
			else if (targetValue is rest.dto.WorkItemDTO)
			{
				targetId = (targetValue as rest.dto.WorkItemDTO).ItemId;
			}
			else if (targetValue is workitem.query.rest.dto.UIItemDTO)
			{
				targetId = (targetValue as workitem.query.rest.dto.UIItemDTO).Label;
			}
			else if (targetValue is string)
			{
				targetId = targetValue as string;
			}

			if (defaultValue is ContentDTO)
			{
				defaultId = (defaultValue as ContentDTO).Content;
			}
			else if (defaultValue is ContributorDTO)
			{
				defaultId = (defaultValue as ContributorDTO).Id;
			}
			else if (defaultValue is rest.dto.WorkItemDTO)
			{
				defaultId = (defaultValue as rest.dto.WorkItemDTO).ItemId;
			}
			else if (defaultValue is workitem.query.rest.dto.UIItemDTO)
			{
				defaultId = (defaultValue as workitem.query.rest.dto.UIItemDTO).Label;
			}
			return targetId != defaultId;
		}

		/// <summary>
		/// Decides whether a source value is worth offering for copying. A list passes only when it
		/// is non-empty. Any other non-null value passes when the attribute has no NullValue.
		/// Otherwise both sides are reduced to an id, with UIItemDTO using Id here rather than
		/// Label, and the value must be non-empty and differ from the null value. Example: a
		/// UIItemDTO with Id "p0" against a NullValue with Id "p0" returns false.
		/// </summary>
		private bool IsAcceptableTargetValue(object inputTargetValue, workitem.query.rest.dto.AttributeDTO attribute)
        {
			if (inputTargetValue == null || attribute == null)
				return false;

			if (inputTargetValue is rest.dto.ListDTO)
			{
				// The list check comes before the NullValue check, so an empty list is rejected
				// even for attributes that have no null value.
				return (inputTargetValue as rest.dto.ListDTO).Items != null ? (inputTargetValue as rest.dto.ListDTO).Items.Length > 0 : false;
			}
			

			if (attribute.NullValue == null)
				return true;

			string targetId = string.Empty;
			string defaultId = string.Empty;

			if (inputTargetValue is ContentDTO)
			{
				targetId = (inputTargetValue as ContentDTO).Content;
			}
			else if (inputTargetValue is ContributorDTO)
			{
				targetId = (inputTargetValue as ContributorDTO).Id;
			}
			else if (inputTargetValue is rest.dto.WorkItemDTO)
			{
				targetId = (inputTargetValue as rest.dto.WorkItemDTO).ItemId;
			}
			else if (inputTargetValue is workitem.query.rest.dto.UIItemDTO)
			{
				targetId = (inputTargetValue as workitem.query.rest.dto.UIItemDTO).Id;
			}
			else if (inputTargetValue is string)
			{
				targetId = inputTargetValue as string;
			}

			if (attribute.NullValue is ContentDTO)
			{
				defaultId = (attribute.NullValue as ContentDTO).Content;
			}
			else if (attribute.NullValue is ContributorDTO)
			{
				defaultId = (attribute.NullValue as ContributorDTO).Id;
			}
			else if (attribute.NullValue is rest.dto.WorkItemDTO)
			{
				defaultId = (attribute.NullValue as rest.dto.WorkItemDTO).ItemId;
			}
			else if (attribute.NullValue is workitem.query.rest.dto.UIItemDTO)
			{
				defaultId = (attribute.NullValue as workitem.query.rest.dto.UIItemDTO).Id;
			}
			else if (attribute.NullValue is string)
			{
				defaultId = attribute.NullValue as string;
			}

			// Rejects empty ids, including values of unrecognised types, which never set targetId.
			if (string.IsNullOrEmpty(targetId))
				return false;

			if (!string.IsNullOrEmpty(defaultId))
				return targetId != defaultId;

			// Only reached with a non-empty targetId and an empty defaultId, so this returns true.
			return !string.IsNullOrEmpty(targetId);
		}

		/// <summary>
		/// Clears the map and adds each template attribute whose value is a Value. A null template
		/// leaves the previous run's entries in place. Dictionary.Add throws if the template
		/// repeats a key.
		/// </summary>
		private void SetDefaultValues(rest.dto.WorkItemDTO newWorkItem)
		{
			if (newWorkItem != null)
			{
				propertyToDefaultValueMap.Clear();
				var newWorkItemAttributes = newWorkItem.Attributes;

				if (newWorkItemAttributes != null && newWorkItemAttributes.Length > 0)
				{
					foreach (var attributeEntityt in newWorkItemAttributes)
					{
						var strPropertyKey = attributeEntityt.Key;

						if (attributeEntityt.Value is Value)
						{
							propertyToDefaultValueMap.Add(strPropertyKey, attributeEntityt.Value as Value);
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs when the operation ends. A cancel is only traced, and an error is passed to
		/// ExceptionHandler under the wizard title. Otherwise the wizard is shown, and
		/// ConfigurationData is read once Show returns.
		/// </summary>
		private void GetDetailsAndShowWizardCompleted(object[] inputObject, CreateWorkItemCopyWizardData returnData, bool isCanceled, Exception error)
		{
			if (isCanceled)
			{
				RTCTrace.Msg(TraceLevel.Warning, "CreateWorkItemCopyBinding::GetDetailsAndShowWizardCompleted: IsCanceled true");
			}
			else if (error != null)
			{
				ExceptionHandler.HandleException(com.ibm.team.workitem.ui.resources.WorkItemUIResources.WorkItemCopy_Wizard_Title, error.Message, error);
			}
			else
			{
				try 
				{
					WorkItemDisplayWrapper wrapper = inputObject[0] as WorkItemDisplayWrapper;
					if (wrapper == null)
					{
						RTCTrace.Msg(TraceLevel.Verbose, "Exiting operation as wrapper is null. from CreateWorkItemCopyBinding:GetDetailsAndShowWizardCompleted");
					}

					// A null returnData covers every early exit of the operation, so no wizard
					// opens in those cases.
					if (returnData == null || returnData.ProjectArea == null || returnData.CurrentSeletedType == null)
					{
						RTCTrace.Msg(TraceLevel.Verbose, "Exiting operation as data from wizard is not complete.CreateWorkItemCopyBinding:GetDetailsAndShowWizardCompleted");
						return;
					}

					CreateWorkItemCopyWizardController controller = new CreateWorkItemCopyWizardController(inputObject[1] as DependencyObject, com.ibm.team.workitem.ui.resources.WorkItemUIResources.WorkItemCopy_Wizard_Title.Trim(), returnData);
					controller.Show();

					CreateWorkItemCopyWizardData data = controller.ConfigurationData;

					// The editor opens only when the wizard reports IsFinished; otherwise nothing
					// further happens.
					if (data != null && data.IsFinished)
					{
						// Open the editor
						RtcEditViewController newController = RtcEditorManager.DefaultInstance.GetControllerForNew(inputObject[1] as DependencyObject, DuplicateWorkItemEditViewControllerFactory.DefaultInstance);
						newController.CurrentDispatcher = Dispatcher.CurrentDispatcher;
						if (newController is DuplicateWorkItemEditViewController)
						{
							OpenWorkItemEditorData openWorkItemEditorData = new OpenWorkItemEditorData(returnData.ProjectArea.Parent);

							openWorkItemEditorData.ProjectArea = returnData.ProjectArea;
							openWorkItemEditorData.TypeId = returnData.CurrentSeletedType.Identifier;
							openWorkItemEditorData.Type = returnData.CurrentSeletedType;

							(newController as DuplicateWorkItemEditViewController).SetSourceWrapper(wrapper);
							// Attributes to copy are passed only when at least one entry was
							// listed.
							if (returnData.Attributes != null && returnData.Attributes.Count > 0)
							{
								(newController as DuplicateWorkItemEditViewController).SetAttributesToBeCopied(returnData.Attributes);
							}
							// The current time, such as "14:05:09", labels the untitled tab. The
							// caption add-on formats an empty type string together with that
							// timestamp.
							string newWorkItemTimeStampCaption = DateTime.Now.ToString("HH:mm:ss");
							openWorkItemEditorData.NewWorkItemTimeStampCaption = newWorkItemTimeStampCaption;
							String captionAddOn = String.Format(com.ibm.team.workitem.ui.resources.WorkItemUIResources.Editor_Tab_TypeCaption_Format, String.Empty, newWorkItemTimeStampCaption);
							openWorkItemEditorData.CaptionTabString = String.Format(com.ibm.team.workitem.ui.resources.WorkItemUIResources.Editor_Tab_UntitledCaption_Format, newWorkItemTimeStampCaption, com.ibm.team.workitem.ui.resources.WorkItemUIResources.Editor_untitled);

							newController.SetEditorData(openWorkItemEditorData);
							newController.CreateTabbedEditor(captionAddOn);
						}
					}
					RTCTrace.Msg(TraceLevel.Verbose, "CreateWorkItemInEditorBinding : Exiting GetDetailsAndShowWizardCompleted");
				}
				catch (Exception ex)
				{
					// Any exception raised while showing the wizard or opening the editor is only
					// written to the trace.
					RTCTrace.Msg(TraceLevel.Error, "Error creating work item copy" + ex.Message);
				}
			}
		}

		/// <summary>
		/// Returns the value of the first "projectArea" entry as a UIItemDTO. The result is null
		/// when the entry is absent or its value has another type.
		/// </summary>
		private workitem.query.rest.dto.UIItemDTO GetProjectAreaId(rest.dto.WorkItemDTO workingCopy)
		{
			if (workingCopy.Attributes != null && workingCopy.Attributes.Length > 0)
			{
				foreach (rest.dto.AttributeEntry entry in workingCopy.Attributes)
				{
					if (entry.Key.Equals("projectArea"))
					{
						return entry.Value as workitem.query.rest.dto.UIItemDTO;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Builds the type from the first "workItemType" entry, resolving its icon against the
		/// project area's parent repository. The result is null when the entry is absent or is not
		/// a UIItemDTO.
		/// </summary>
		private WorkItemType GetType(rest.dto.WorkItemDTO workingCopy, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
		{
			if (workingCopy.Attributes != null && workingCopy.Attributes.Length > 0)
			{
				foreach (rest.dto.AttributeEntry entry in workingCopy.Attributes)
				{
					if (entry.Key.Equals("workItemType"))
					{
						workitem.query.rest.dto.UIItemDTO type = entry.Value as workitem.query.rest.dto.UIItemDTO;
						if (type == null)
							return null;
						System.Uri imageLocation = ImageLocationFetcher.GetImageLocation(type.IconUrl, projectArea.Parent, monitor);
						return new WorkItemType(type.Id, type.Label, imageLocation, projectArea);
					}
				}
			}
			return null;
		}
	}
}
