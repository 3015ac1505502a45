/*
 * Shows a value set for one work item attribute in a combo box, keeps the user's choice and writes
 * the chosen id back to the editor tab when saving. SetWidgetCurrentValue records the stored value
 * and starts a fetch through OperationRunner. GetAttributeUpdatedValues asks the work item client
 * for the value set, and SetUpdatedValues rebuilds the bound collection: an unassigned entry
 * first, then the server values, selecting the one whose Id matches the recorded value. While the
 * list is rebuilt or a selection is made in code, the SelectionChanged handler is detached, so
 * only user picks mark the page dirty through the handler.
 */
using com.ibm.team.workitem.query.rest.dto;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using System.Collections.ObjectModel;
using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.workitem.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.foundation.ui;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.repository.service;
using com.ibm.team.workitem.rest.dto;
using System.Windows.Threading;
using com.ibm.team.foundation.core.data;
using com.ibm.team.foundation.core.events;
using System.Diagnostics;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.workitem.ui.editors.widgets
{
	/// <summary>
	/// Interaction logic for EditorValuesetComboWidget.xaml
	/// User control for all non custom valuset attributes (Finance, Deliverable etc)
	/// </summary>
	public partial class EditorValuesetComboWidget : UserControl, IWorkItemEditorWidget
	{
		/// <summary>
		/// Value taken from the work item's stored content; used to pick the matching item once the
		/// value set arrives. An empty or non-ContentDTO context in SetWidgetCurrentValue leaves
		/// the earlier value in place.
		/// </summary>
		UIItemDTO currentValue;
		/// <summary>
		/// Items offered by the combo; cleared and refilled by SetUpdatedValues on every fetch.
		/// </summary>
		private ObservableCollection<UIItemDTO> ComboWidgerDataContext;
		
		/// <summary>
		/// ValuesetComboWidget
		/// </summary>
		public EditorValuesetComboWidget()
		{
			this.InitializeComponent();
			ComboWidgerDataContext = new ObservableCollection<UIItemDTO>();
			this.EditorComboBox.DataContext = this.ComboWidgerDataContext;
		}

		/// <summary>
		/// Method definition to subscribe to editor widget events.
		/// </summary>
		public void SubscribeToEvents()
		{
			this.EditorComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.EditorComboBox_SelectionChanged);
		}

		/// <summary>
		/// Method definition to unsubscribe to editor widget events.
		/// </summary>
		public void UnSubscribeToEvents()
		{
			// A new delegate still removes the earlier handler, because delegates for the same
			// method and target compare equal.
			this.EditorComboBox.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(this.EditorComboBox_SelectionChanged);
		}

		#region Properties

		/// <summary>
		/// Property IWorkItemEditorTab EditorTab
		/// </summary>
		public IWorkItemEditorTab EditorTab { get; set; }

		/// <summary>
		/// Property string AttributeIdentifier
		/// </summary>
		public string AttributeIdentifier { get; set; }

		/// <summary>
		/// Property string WidgetIdentifier
		/// </summary>
		public string WidgetIdentifier { get; set; }

		/// <summary>
		/// Property bool IsModified
		/// </summary>
		public bool IsModified { get; set; }

		/// <summary>
		/// Property bool IsValueSet
		/// </summary>
		public bool IsValueSet { get; set; }

		/// <summary>
		/// Property TextBlock LabelContainer
		/// </summary>
		public TextBlock LabelContainer { get; set; }

		/// <summary>
		/// Property DetailsAttribute ControlAttribute
		/// </summary>
		public DetailsAttribute ControlAttribute { get; set; }


		#endregion

		/// <summary>
		/// Method ID IsLabelOrientationHorizontal
		/// </summary>
		public Boolean IsLabelOrientationHorizontal()
		{
			return true;
		}

		/// <summary>
		/// Method ID HasIconDisplay
		/// </summary>
		public Boolean HasIconDisplay()
		{
			return false;
		}

		/// <summary>
		/// Method to set the widget context values
		/// </summary>
		/// <param name="context">Attribute value</param>
		public virtual void SetWidgetDataContext(Object context)
		{
			this.currentValue = null;
			this.IsValueSet = true;
		}

		/// <summary>
		/// Sets the current value of the attribute
		/// </summary>
		/// <param name="context">UIItemDTO</param>
		public virtual void SetWidgetCurrentValue(Object context)
		{
			ContentDTO dto = context as ContentDTO;
			if (null != dto && !string.IsNullOrEmpty(dto.Content))
			{
				this.currentValue = new UIItemDTO() { Id = dto.Content, Label = dto.Content };
			}
			this.IsModified = false;
			// EditorTab and its editor data must be set before this call, since both are
			// dereferenced here; the selection is applied later, when the fetch result comes back.
			this.FetchandUpdateValues(EditorTab.GetEditorData().ProjectArea);
		}

		/// <summary>
		/// Sets the current modified value of the attribute
		/// </summary>
		/// <param name="context">Attribute value</param>
		public void SetWidgetModifiedValue(Object context)
		{
			UIItemDTO dto = null;
			if (context is ContentDTO)
			{
				ContentDTO input = context as ContentDTO;
				if (!string.IsNullOrEmpty(input.Content))
				{
					dto = new UIItemDTO() { Id = input.Content, Label = input.Content };
				}
			}
			else if (context is UIItemDTO)
			{
				dto = (context as UIItemDTO);
			}
			
			if (dto == null)
			{
				return;
			}
			// Detached so that setting SelectedItem in code does not run the SelectionChanged
			// handler; the page is marked dirty explicitly below instead.
			UnSubscribeToEvents();
			foreach (UIItemDTO item in ComboWidgerDataContext)
			{
				// Matching is by Id only. If no loaded item matches, for example before the value
				// set has arrived, the selection and IsModified stay as they were.
				if (item.Id.Equals(dto.Id))
				{
					this.EditorComboBox.SelectedItem = item;
					IsModified = true;
					this.EditorTab.SetPageDirty(new EventArgs());
					break;
				}
			}
			SubscribeToEvents();
		}

		/// <summary>
		/// Update the attribute value in the editor tab widget if modified
		/// </summary>
		public virtual void UpdateSaveDataInEditorTab()
		{
			if (this.IsModified)
			{
				UIItemDTO selectedItem = this.EditorComboBox.SelectedItem as UIItemDTO;
				if (selectedItem != null)
				{
					// The unassigned entry is saved as an empty string; any other pick is saved by
					// its Id.
					EditorTab.UpdateSaveAttributeData(AttributeIdentifier, WorkItemUIConstants.UNASSIGNED_OPTION.Id.Equals(selectedItem.Id) ? String.Empty : selectedItem.Id);
				}
				// Cleared even when nothing is selected, so a later save writes nothing until the
				// user picks again.
				this.IsModified = false;
			}
		}

		private void FetchandUpdateValues(ProjectAreaWorkingCopy pArea) 
		{
			IProgressViewer progressViewer = new VsStatusbarProgressViewer(this, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES);
			OperationRunner<ProjectAreaWorkingCopy, ValueSetDTO> operationRunner = new OperationRunner<ProjectAreaWorkingCopy, ValueSetDTO>(progressViewer);
			// OperationRunner is given GetAttributeUpdatedValues with pArea as its argument, and
			// SetUpdatedValues to receive the result, cancel flag and error.
			operationRunner.Run(GetAttributeUpdatedValues, pArea, SetUpdatedValues);
		}

		private void SetUpdatedValues(ProjectAreaWorkingCopy argument, ValueSetDTO result, Boolean iscanceled, Exception error)
		{
			// A cancelled fetch leaves the current list and selection untouched.
			if (iscanceled) 
			{
				return;

			}
			else if (error != null)
			{
				// On error the list is left as it was; the failure is reported with the
				// attribute's label and traced.
				ExceptionHandler.Handle(WorkItemUIResources.ERROR_TITLE, String.Format(WorkItemUIResources.ERROR_CHANGING_WORK_ITEM_ATTRIBUTE, ControlAttribute.Label), error);
				RTCTrace.Msg(TraceLevel.Warning, error.Message);

			}
			else 
			{
				try {
					// Returns before the handler is detached, so a null result changes nothing.
					if (result == null)
						return;
					// Detached so that clearing the list and setting the default selection do not
					// mark the page dirty.
					UnSubscribeToEvents();
					ComboWidgerDataContext.Clear();
					// The unassigned entry is always first and stays selected unless a server
					// value matches currentValue.
					ComboWidgerDataContext.Add(WorkItemUIConstants.UNASSIGNED_OPTION);
					this.EditorComboBox.SelectedItem = WorkItemUIConstants.UNASSIGNED_OPTION;
					// A status with positive severity and a message is raised as a warning advise;
					// the value set below is still loaded.
					if (result.Status != null && result.Status.Severity > 0 && !string.IsNullOrEmpty(result.Status.Message))
					{
						GenericOperation genericOperation = new GenericOperation(string.Empty, com.ibm.team.foundation.core.data.Severity.WARNING, ControlAttribute.Label);
						SubOperationData subOperationData = new SubOperationData(string.Empty)
						{
							Problem = result.Status.Message,
							Message = string.Empty
						};
						if (result.Status.Details != null && result.Status.Details.Length > 0)
						{
							StringBuilder stringBuilder = new StringBuilder();
							string[] details = result.Status.Details;
							for (int i = 0; i < details.Length; i++)
							{
								string s = details[i];
								stringBuilder.AppendLine(s);
							}
							// Each detail string goes on its own line of the Reason text.
							subOperationData.Reason = stringBuilder.ToString();
						}
						genericOperation.AddAdvise(subOperationData);
						CoreEventsMediator.DefaultInstance.OnNewOperationAdvise(new OperationData[] { genericOperation });
					}
					if (result.ValueSet != null) {
						foreach (UIItemDTO item in result.ValueSet) {
							ComboWidgerDataContext.Add(item);
							// String == compares by value; if several items share the Id, the last
							// one stays selected.
							if (currentValue != null && currentValue.Id != null && currentValue.Id == item.Id)
							{
								this.EditorComboBox.SelectedItem = item;
							}
						}
					}
					SubscribeToEvents();
				}catch (Exception e) {
					RTCTrace.Msg(TraceLevel.Warning, "EditorValuesetComboWidget::SetUpdatedValues: errors " + e);
				}
			}
		}

		private ValueSetDTO GetAttributeUpdatedValues(ProjectAreaWorkingCopy argument, IProgressMonitor monitor)
		{
			monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES, 5);
			try
			{
				IWorkItemClient client = WorkItemClient.DefaultInstance;
				// Uses the type's Identifier when a Type object exists, otherwise TypeId, and an
				// empty string when there is no editor data.
				String type = (EditorTab.GetEditorData() != null) ? (EditorTab.GetEditorData().Type != null) ?
						(EditorTab.GetEditorData().Type.Identifier) : EditorTab.GetEditorData().TypeId : string.Empty;
				OpenWorkItemEditorData workItemEditorData = EditorTab.GetEditorData();
				// A new work item has no item id yet, so null is passed in place of ItemId.
				return (workItemEditorData.IsNewFlagOn) ?
					client.getValueSet(AttributeIdentifier, null, type, argument, monitor) : client.getValueSet(AttributeIdentifier, workItemEditorData.ItemId, type, argument, monitor);

			}
			finally
			{
				// In finally so the monitor is completed even when getValueSet throws.
				ProgressMonitorUtil.Done(monitor);
			}
		}

		private void EditorComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged can fire before EditorTab is assigned; nothing is marked then.
			if (EditorTab == null)
			{
				return;
			}
			this.EditorTab.SetPageDirty(e);
			this.IsModified = true;
		}
	}
}
