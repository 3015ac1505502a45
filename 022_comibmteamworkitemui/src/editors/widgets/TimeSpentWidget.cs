/*
 * Holds the time spent editor widget plus helpers that arrange timesheet entries into week rows.
 * TimeSheetDataItem converts one entry's milliseconds to hours and parses its start date;
 * TimeSheetViewEntryItem places it in the slot for that weekday and totals the week; WeekRange
 * gives the Sunday to Saturday span around a date. EditorTimeSpentWidget works in two modes chosen
 * by IsProgressModeTimeSpent: when set, the text box shows hours spent and saves the typed hours;
 * otherwise it shows remaining hours (estimate minus spent) and saves the estimate minus the typed
 * value. The estimate comes from the "duration" attribute or from a property-change event for this
 * work item.
 */
using com.ibm.team.foundation.core.operationrunner;
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.workitemhistory.events;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.editors.widgets;
using com.ibm.team.foundation.core.data;
using com.ibm.team.workitem.client;
using com.ibm.team.process.common;
using com.ibm.team.foundation.core.events;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.foundation.ui;
using System.Globalization;
using System.Windows.Threading;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.editors.widgets
{
	/// <summary>
	/// One row per week: a time and an entry slot for each of the seven weekdays.
	/// </summary>
	internal class TimeSheetViewEntryItem
	{
		public WeekRange CorrespondingWeek { get; private set; }

		public TimeSheetViewEntryItem(WeekRange weekRange)
		{
			this.CorrespondingWeek = weekRange;
		}

		public ContributorDTO Owner { get; set; }
		public string TimeCode { get; set; }
		public string WorkItemType { get; set; }
		public string WeekTotal_Time { get; set; }
		public string Total_Time { get; set; }

		public double Sun_Time { get; set; }
		public TimeSheetDataItem Sun_Data { get; set;}
		public double Mon_Time { get; set; }
		public TimeSheetDataItem Mon_Data { get; set; }
		public double Tue_Time { get; set; }
		public TimeSheetDataItem Tue_Data { get; set; }
		public double Wed_Time { get; set; }
		public TimeSheetDataItem Wed_Data { get; set; }
		public double Thu_Time { get; set; }
		public TimeSheetDataItem Thu_Data { get; set; }
		public double Fri_Time { get; set; }
		public TimeSheetDataItem Fri_Data { get; set; }
		public double Sat_Time { get; set; }
		public TimeSheetDataItem Sat_Data { get; set; }

        public ViewStatusTag IsNewItem { get; set; }

		/// <summary>
		/// Each entry goes to the slot of its EventDate weekday; a second entry for the same day
		/// replaces the first. TimeCode, WorkItemType and Owner take the values of the latest entry
		/// added.
		/// </summary>
		public static void UpdateViewData(TimeSheetViewEntryItem entryItem, TimeSheetEntryDTO links)
		{
			TimeSheetDataItem dataItem = new TimeSheetDataItem(links);
			// Entries built from server data start unmodified.
			dataItem.IsModified = false;

			switch(dataItem.EventDate.DayOfWeek)
			{
				case DayOfWeek.Sunday:
					entryItem.Sun_Data = dataItem;
					entryItem.Sun_Time = dataItem.TimeSpent;
					break;
				case DayOfWeek.Monday:
					entryItem.Mon_Data = dataItem;
					entryItem.Mon_Time = dataItem.TimeSpent;
					break;
				case DayOfWeek.Tuesday:
					entryItem.Tue_Data = dataItem;
					entryItem.Tue_Time = dataItem.TimeSpent;
					break;
				case DayOfWeek.Wednesday:
					entryItem.Wed_Data = dataItem;
					entryItem.Wed_Time = dataItem.TimeSpent;
					break;
				case DayOfWeek.Thursday:
					entryItem.Thu_Data = dataItem;
					entryItem.Thu_Time = dataItem.TimeSpent;
					break;
				case DayOfWeek.Friday:
					entryItem.Fri_Data = dataItem;
					entryItem.Fri_Time = dataItem.TimeSpent;
					break;
				case DayOfWeek.Saturday:
					entryItem.Sat_Data = dataItem;
					entryItem.Sat_Time = dataItem.TimeSpent;
					break;
			}
			entryItem.TimeCode = links.TimeCode;
			entryItem.WorkItemType = links.WorkType;
			entryItem.Owner = links.Creator;

			// Sum of all seven days, formatted with the current culture. Example: Mon 2 and Wed
			// 3.5, others 0, gives "5.5".
			entryItem.WeekTotal_Time = (entryItem.Sun_Time + entryItem.Mon_Time + entryItem.Tue_Time + entryItem.Wed_Time + entryItem.Thu_Time + entryItem.Fri_Time + entryItem.Sat_Time).ToString();
		}
	}

	internal class TimeSheetDataItem {
		public string EntryItemId {get; private set;}
		public string TimeCode {get; private set;}
		public string WorkItemType {get; private set;}
		public ContributorDTO Owner { get; private set; }
		public DateTime EventDate { get; set; }
		public double TimeSpent { get; set; }
		public bool IsModified { get; set; }

		public TimeSheetDataItem(TimeSheetEntryDTO links)
		{
			this.EntryItemId = links.ItemId;
			this.TimeCode = links.TimeCode;
			this.WorkItemType = links.WorkType;
			this.Owner = links.Creator;
			// Milliseconds to hours: 5400000 becomes 1.5.
			this.TimeSpent = links.TimeSpent / 3600000.0;

			DateTime result = new DateTime();
			// Parsed with the current culture and converted to UTC. On failure EventDate is the
			// default DateTime, which falls on a Monday, so such entries land in the Monday slot.
			if (DateTime.TryParse(links.StartDate, CultureInfo.CurrentCulture, DateTimeStyles.AdjustToUniversal, out result))
			{
				this.EventDate = result;
			}
			else
			{
				this.EventDate = new DateTime();
			}
		}
	}

	
	//this is just a simple date time information holder
	public class WeekRange {
		public DateTime StartDate { get; private set; }
		public DateTime EndDate { get; private set; }

		/// <summary>
		/// Example: for a Wednesday, DayOfWeek is 3, so three days are subtracted to reach Sunday,
		/// and EndDate is that Sunday plus 6, a Saturday. The time of day is dropped.
		/// </summary>
		public WeekRange(DateTime currentDate) {
			//starting from the input date, find the start day of the week, Sunday
			int currentDayOfWeek = (int)currentDate.DayOfWeek;
			//this is the sunday
			DateTime weekStartDate = currentDate.Subtract(TimeSpan.FromDays(currentDayOfWeek));
			// The date parts are kept and stamped as UTC; no time zone conversion is done.
			StartDate = new DateTime(weekStartDate.Year, weekStartDate.Month, weekStartDate.Day, 0, 0, 0, DateTimeKind.Utc);
			//and Saturday will be 6 days after Sunday
			weekStartDate = StartDate.AddDays(6);
			EndDate = new DateTime(weekStartDate.Year, weekStartDate.Month, weekStartDate.Day, 0, 0, 0, DateTimeKind.Utc);
		}
	}

	/// <summary>
	/// Interaction logic for EditorTimeSpentWidget.xaml
	/// User control for TimeSpent attribute
	/// </summary>
	
	public partial class EditorTimeSpentWidget : System.Windows.Controls.UserControl, IWorkItemEditorWidget
	{
		/// <summary>
		/// Estimate used by the save computation when not in time spent mode; loaded in whole hours
		/// from the duration attribute, or set from a property-change event.
		/// </summary>
		private long currentEstimateValue;
		/// <summary>
		/// Set once a duration change event arrives for this work item; while set, saving uses
		/// currentEstimateValue instead of re-reading the duration attribute.
		/// </summary>
		private bool isEstimateModified;

		/// <summary>
		/// TimeSpentWidget constructor
		/// </summary>
		public EditorTimeSpentWidget()
		{
			this.InitializeComponent();
			this.TimeSpentHourLabel.Content = WorkItemUIResources.EstimateDuration_Hours_Title;
			this.TimeSpentHourLabel.ToolTip = WorkItemUIResources.EstimateDuration_Tooltip;
			this.currentEstimateValue = 0;
			this.isEstimateModified = false;
		}

		/// <summary>
		/// Method definition to subscribe to editor widget events
		/// </summary>
		public void SubscribeToEvents()
		{
			this.TimeSpentTextBox.TextChanged += OnTimeSpentTextChanged;
			// EditorTab must be assigned before subscribing, since its mediator is dereferenced
			// here.
			EditorTab.PropertyValueChangedEventMediator.OnEditorAttributePropertyValueChanged += OnDependentEditorAttributePropertyValueChanged;
		}

		/// <summary>
		/// Method definition to unsubscribe to editor widget events
		/// </summary>
		public void UnSubscribeToEvents()
		{
			this.TimeSpentTextBox.TextChanged -= OnTimeSpentTextChanged;
			EditorTab.PropertyValueChangedEventMediator.OnEditorAttributePropertyValueChanged -= OnDependentEditorAttributePropertyValueChanged;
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
		public System.Windows.Controls.TextBlock LabelContainer { get; set; }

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
			UnSubscribeToEvents();
			// Handlers are detached around this so the initial "0" does not mark the page dirty.
			this.TimeSpentTextBox.DataContext = new EstimateValidInput(string.Empty + 0);
			this.TimeSpentTextBox.Text = string.Empty + 0;
			SubscribeToEvents();
		}

		/// <summary>
		/// Sets the current value of the attribute
		/// </summary>
		/// <param name="context">String</param>
		public virtual void SetWidgetCurrentValue(Object context)
		{
			UnSubscribeToEvents();
			UIItemDTO dto = context as UIItemDTO;
			IsValueSet = true;
			if (dto != null)
			{
				//display in hours
				this.TimeSpentTextBox.Text = this.CalculateTimeSpent(dto);
				// IsValueSet is cleared when the value's label equals the label of the attribute's
				// null value.
				UIItemDTO nullValue = (WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(AttributeIdentifier, EditorTab.GetEditorData().ProjectArea) as UIItemDTO);
				if ((null != nullValue))
				{
					if ((!string.IsNullOrEmpty(nullValue.Label) && (nullValue.Label == dto.Label)))
					{
						IsValueSet = false;
					}
				}

			}
			// Both flags reset so the loaded value counts as unedited and the estimate is re-read
			// at the next save.
			IsModified = false;
			this.isEstimateModified = false;
			SubscribeToEvents();
		}

		/// <summary>
		/// Sets the current modified value of the attribute
		/// </summary>
		/// <param name="context">Attribute value</param>
		public void SetWidgetModifiedValue(Object context)
		{
			UnSubscribeToEvents();
			UIItemDTO dto = context as UIItemDTO;
			IsValueSet = true;
			if (dto != null)
			{
				//display in hours
				this.TimeSpentTextBox.Text = this.CalculateTimeSpent(dto);
				// The TextChanged handler is detached here, so dirty state is set explicitly.
				this.IsModified = true;
				this.EditorTab.SetPageDirty(new EventArgs());
				UIItemDTO nullValue = (WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(AttributeIdentifier, EditorTab.GetEditorData().ProjectArea) as UIItemDTO);
				if ((null != nullValue))
				{
					if ((!string.IsNullOrEmpty(nullValue.Label) && (nullValue.Label == dto.Label)))
					{
						IsValueSet = false;
					}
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
				String timeSpentValue = this.TimeSpentTextBox.Text;
				// Estimate mode: the text box holds remaining hours, and time spent is derived
				// from the estimate.
				if (!EditorTab.GetEditorData().IsProgressModeTimeSpent)
				{
					if (!this.isEstimateModified)
					{
						// Re-read the duration only if no change event has supplied a newer
						// estimate.
						object estimateObject = EditorTab.GetEditorData().GetworkItemAttributeValue("duration");
						UIItemDTO estimateDTO = estimateObject as UIItemDTO;
						if ((null != estimateDTO))
						{
							long estimateValueInMillisec;
							if (long.TryParse(estimateDTO.Id, out estimateValueInMillisec) && (estimateValueInMillisec >= 0))
							{
								// The cast truncates: 9000000 ms is 2.5 hours and becomes 2.
								this.currentEstimateValue = (long)TimeSpan.FromMilliseconds(estimateValueInMillisec).TotalHours;
							}
						}
					}
					int timeSpentInHours;
					// A save happens only when the estimate is at least the typed hours.
					// Otherwise IsModified stays true and nothing is written, so the
					// Math.Max below never goes below 0.
					if (int.TryParse(timeSpentValue, out timeSpentInHours) && (this.currentEstimateValue >= timeSpentInHours))
					{
						// Example: estimate 8 and typed remaining 3 saves "5".
						EditorTab.UpdateSaveAttributeData(AttributeIdentifier, (Math.Max(0,(this.currentEstimateValue - timeSpentInHours))).ToString(CultureInfo.InvariantCulture));
						this.IsModified = false;
					}
				}
				else
				{
					int timeSpentInHours;
					// Only whole hours parse; text such as "1.5" fails, nothing is written and
					// IsModified stays true.
					if (int.TryParse(timeSpentValue, out timeSpentInHours))
					{
						EditorTab.UpdateSaveAttributeData(AttributeIdentifier, (timeSpentInHours).ToString(CultureInfo.InvariantCulture));
						this.IsModified = false;
					}
				}
			}
		}

		private string CalculateTimeSpent(UIItemDTO context) 
		{
			if (null != context) 
			{ 
				if (!EditorTab.GetEditorData().IsProgressModeTimeSpent) 
				{
					object estimateObject = EditorTab.GetEditorData().GetworkItemAttributeValue("duration");
					UIItemDTO estimateDTO = estimateObject as UIItemDTO;
					if ((null != estimateDTO))
					{
						// An empty Id or "-1" is treated as 0 ms spent.
						String spendTimeInMilisec = ((string.IsNullOrEmpty(context.Id) || context.Id.Equals("-1")) ? "0" : context.Id);
						long estimateValueInMilisec;
						long spendtTimeInMilisec;
						if (long.TryParse(estimateDTO.Id, out estimateValueInMilisec) && long.TryParse(spendTimeInMilisec, out spendtTimeInMilisec) && (estimateValueInMilisec >= 0) && (spendtTimeInMilisec >= 0))
						{
							// Integer division truncates: estimate 36000000 ms and spent 9000000
							// ms leave 27000000 ms, shown as "7". Math.Max shows 0 when spent
							// exceeds the estimate.
							return (Math.Max(0, (estimateValueInMilisec - spendtTimeInMilisec) / (1000 * 60 * 60)).ToString(CultureInfo.InvariantCulture));
						}
					}
				}
				else 
				{
					String timeSpentInMilliSec = ((string.IsNullOrEmpty(context.Id) || context.Id.Equals("-1")) ? "0" : context.Id);
					long spendtTimeInMilisec;
					if (long.TryParse(timeSpentInMilliSec, out spendtTimeInMilisec)) {
						// Fractional hours are kept here: 5400000 ms shows as "1.5".
						return TimeSpan.FromMilliseconds(spendtTimeInMilisec).TotalHours.ToString(CultureInfo.InvariantCulture);
					}
				}
			}
			// Returned for a null context, a missing or negative estimate, or ids that do not
			// parse.
			return string.Empty;
		}

		/// <summary>
		/// Listens to text changed event for the input widget and updates the tab status and the attribute value
		/// </summary>
		/// <param name="sender">Editor widget</param>
		/// <param name="e">RoutedEvent</param>
		private void OnTimeSpentTextChanged(object sender, TextChangedEventArgs e)
		{
			// TextChanged can fire before EditorTab is assigned; nothing is marked then.
			if (EditorTab != null)
			{
				this.IsModified = true;
				this.EditorTab.SetPageDirty(e);
			}
		}

		/// <summary>
		/// Listens to EditorAttributePropertyValue changed event.
		/// </summary>
		/// <param name="sender">Editor tab</param>
		/// <param name="e">RoutedEvent</param>
		private void OnDependentEditorAttributePropertyValueChanged(object sender, EventArgs e)
		{
			WorkItemAttributePropertyChangedEventArgs target = e as WorkItemAttributePropertyChangedEventArgs;
			// Events without an attribute id or value are ignored.
			if (target != null && !string.IsNullOrEmpty(target.PropertyAttributeId) && !string.IsNullOrEmpty(target.PropertyAttributeValue))
			{
				//this works only when the estimate value is changed directly without for example duplicate another work item again.
				if (target.WorkItemItemId.Equals(EditorTab.GetEditorData().ItemId) && target.PropertyAttributeId.Equals("duration"))
				{
					this.isEstimateModified = true;
					// If the value does not parse, TryParse sets currentEstimateValue to 0.
					long.TryParse(target.PropertyAttributeValue, out currentEstimateValue);
				}
			}
		}
	}
}
