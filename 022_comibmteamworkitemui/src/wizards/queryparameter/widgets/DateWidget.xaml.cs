/*
 * Builds a date condition for a query parameter, either as one fixed calendar date or as a "now"
 * variable with a relative offset. The constructor reads the parameter name from the
 * presentation's values, then fills the title and the labels and entries of the relative-offset
 * combo. When the wizard collects input, UpdateSelectedValues turns the Date radio's text into
 * epoch milliseconds. UpdateSelectedVariables turns the Yesterday, Today, Tomorrow or Hours radio
 * into a single "now" VariableDTO. Each method returns an empty list when its radios are not the
 * checked one, so only one of them yields output.
 */
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.common;
using com.ibm.team.workitem.query.rest.dto;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.workitem.ui.wizards.queryparameter.widgets
{
    using com.ibm.team.workitem.ui.resources;
    using com.ibm.team.workitem.ui.dialogs.approvalinputdialog;

    /// <summary>
    /// Interaction logic for DateWidget.xaml
    /// </summary>
    public partial class DateWidget : UserControl, IQueryAttributeWidget
    {
        /// <summary>
        /// One option of the relative-offset combo. Prefix "-" marks a past offset and an empty
        /// prefix a future one; Suffix is the unit letter appended after the typed amount.
        /// </summary>
        private class ComboEntry
        {
            public string Label { get; set; }
            public string Prefix { get; set; }
            public string Suffix {get; set; }
        }

        private ProjectAreaWorkingCopy projectArea;
        private string parameterName;

        /// <summary>
        /// Epoch reference for UpdateSelectedValues. Its Kind is Unspecified, and Subtract compares
        /// raw ticks only, so it acts as the UTC epoch once the other operand is converted to
        /// universal time.
        /// </summary>
        private readonly DateTime date1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        public DateWidget(ProjectAreaWorkingCopy projectArea, QueryAttributePresentation presentation)
        {
            InitializeComponent();
            this.projectArea = projectArea;
            // A null name results when the values hold no "parameterVariable" entry.
            this.parameterName = GetParameterName(presentation.AttributeExpressionDTO.Values);
            this.UpdateTitleAndOptions(presentation);
        }


        private void PickerImage_Click(object sender, RoutedEventArgs e)
        {
            // The text box is overwritten only when the dialog leaves a non-empty DisplayDate, so
            // a dismissed dialog keeps the current text.
            DateTimeWindow window = new DateTimeWindow();
            WPFUtil.ShowModalDialog(window);
            if (String.IsNullOrEmpty(window.DisplayDate))
                return;
            DateTextBox.Text = window.DisplayDate;
        }

        private void UpdateTitleAndOptions(QueryAttributePresentation presentation)
        {
            // Title reads as the bold attribute label, two spaces, then the italic operator label.
            this.TitleBlock.Inlines.Add(new System.Windows.Documents.Bold(new System.Windows.Documents.Run(presentation.Label)));
            this.TitleBlock.Inlines.Add(new System.Windows.Documents.Run("  "));
            this.TitleBlock.Inlines.Add(new System.Windows.Documents.Italic(new System.Windows.Documents.Run(presentation.AttributeExpressionDTO.Operator.Label)));

            // update checks, lables and values
            this.YesterdayText.Text = WorkItemUIResources.WI_HISTORY_YESTERDAY;
            this.TodayText.Text = WorkItemUIResources.Today;
            this.TomorrowText.Text = WorkItemUIResources.Tomorrow;

            // Eight entries: the first four carry "-" for hours, days, months and years ago, and
            // the last four carry no prefix for the same units from now.
            List<ComboEntry> hoursEntries = new List<ComboEntry>();
            hoursEntries.Add(new ComboEntry()
            {
                Label = WorkItemUIResources.Date_Widget_HoursAgo,
                Prefix = "-",
                Suffix = "h"
            });
            hoursEntries.Add(new ComboEntry()
            {
                Label = WorkItemUIResources.Date_Widget_DaysAgo,
                Prefix = "-",
                Suffix = "d"
            });
            hoursEntries.Add(new ComboEntry()
            {
                Label = WorkItemUIResources.Date_Widget_MonthsAgo,
                Prefix = "-",
                Suffix = "m"
            });
            hoursEntries.Add(new ComboEntry()
            {
                Label = WorkItemUIResources.Date_Widget_YearsAgo,
                Prefix = "-",
                Suffix = "y"
            });
            hoursEntries.Add(new ComboEntry()
            {
                Label = WorkItemUIResources.Date_Widget_HoursNow,
                Prefix = "",
                Suffix = "h"
            });
            hoursEntries.Add(new ComboEntry()
            {
                Label = WorkItemUIResources.Date_Widget_DaysNow,
                Prefix = "",
                Suffix = "d"
            });
            hoursEntries.Add(new ComboEntry()
            {
                Label = WorkItemUIResources.Date_Widget_MonthsNow,
                Prefix = "",
                Suffix = "m"
            });
            hoursEntries.Add(new ComboEntry()
            {
                Label = WorkItemUIResources.Date_Widget_YearsNow,
                Prefix = "",
                Suffix = "y"
            });
            HoursCombo.DataContext = hoursEntries;
            // Index 0 is "hours ago", the same entry UpdateSelectedVariables falls back to when
            // nothing is selected.
            HoursCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns the Name of the first item whose Id is "parameterVariable", or null for a null
        /// or empty array or when no item matches.
        /// </summary>
        private string GetParameterName(UIItemDTO[] dtoArrary)
        {
            if (dtoArrary == null || dtoArrary.Length == 0)
            {
                return null;
            }
            foreach (UIItemDTO dto in dtoArrary)
            {
                if (!String.IsNullOrEmpty(dto.Id) && dto.Id.Equals("parameterVariable"))
                {
                    return dto.Name;
                }
            }
            return null;
        }

        #region IQueryAttributeWidget Members

        public string ParameterName
        {
            get { return this.parameterName; }
        }

        /// <summary>
        /// Yields at most one value, and only when the Date radio is checked and the text parses
        /// with DateTime.TryParse; otherwise the list is empty.
        /// </summary>
        public List<string> UpdateSelectedValues()
        {
            List<string> result = new List<string>();
            if (DateRadio.IsChecked == true)
            {
                String date = DateTextBox.Text;
                DateTime parsedDate;
                if (!String.IsNullOrEmpty(date) &&
                    DateTime.TryParse(date, out parsedDate))
                {
                    // Pinning the time to local noon keeps the UTC instant on the chosen calendar
                    // day for any zone offset under 12 hours.
                    DateTime d2 = new DateTime(parsedDate.Year, parsedDate.Month, parsedDate.Day, 12, 0, 0);
                    DateTime universal = d2.ToUniversalTime();
                    // Milliseconds since the epoch, truncated to long. For example, a date N days
                    // after the epoch in a UTC+0 zone gives N × 86,400,000 + 43,200,000.
                    long duration = (long)universal.Subtract(this.date1970).TotalMilliseconds;
                    result.Add(duration.ToString());
                }
            }
            return result;
        }

        public List<VariableDTO> UpdateSelectedVariables()
        {
            // One DTO with Id "now" is shared by all branches; the first checked radio in the
            // else-if chain sets its Arguments, and it is added at most once.
            List<VariableDTO> result = new List<VariableDTO>();
            VariableDTO dto = new VariableDTO();
            dto.Id = "now";
            if (YesterdayRadio.IsChecked == true)
            {
                dto.Arguments = "-1d";
                result.Add(dto);
            }
            else if (TodayRadio.IsChecked == true)
            {
                dto.Arguments = "0d";
                result.Add(dto);
            }
            else if (TomorrowRadio.IsChecked == true)
            {
                dto.Arguments = "1d";
                result.Add(dto);
            }
            else if (HoursRadio.IsChecked == true)
            {
                // When the combo has no ComboEntry selected, the "hours ago" option is used
                // instead.
                ComboEntry entry = HoursCombo.SelectedItem as ComboEntry;
                if (entry == null)
                {
                    entry = new ComboEntry()
                    {
                        Label = WorkItemUIResources.Date_Widget_HoursAgo,
                        Prefix = "-",
                        Suffix = "h"
                    };
                }
                if (!String.IsNullOrEmpty(HoursTextBox.Text))
                {
                    // Joins prefix, typed amount and unit, so "days ago" with the text 3 becomes
                    // "-3d" and "months from now" with 2 becomes "2m". Empty text adds nothing.
                    dto.Arguments = String.Format("{0}{1}{2}", entry.Prefix, HoursTextBox.Text, entry.Suffix);
                    result.Add(dto);
                }
            }
            return result;
        }

        #endregion
    }
}
