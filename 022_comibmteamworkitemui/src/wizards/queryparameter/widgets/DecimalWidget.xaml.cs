/*
 * Collects a comma-separated list of numbers for a query parameter and converts each one to raw
 * form. The constructor reads the parameter name from the presentation values and writes the
 * title. UpdateSelectedValues supplies the numbers; this widget never supplies variables.
 */
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.common;
using com.ibm.team.workitem.query.rest.dto;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.workitem.ui.wizards.queryparameter.widgets
{
    using com.ibm.team.workitem.ui.explorer.attributes;
    /// <summary>
    /// List of numbers.
    /// Interaction logic for DecimalWidget.xaml
    /// </summary>
    public partial class DecimalWidget : UserControl, IQueryAttributeWidget
    {
        private ProjectAreaWorkingCopy projectArea;
        private string parameterName;
        
        public DecimalWidget(ProjectAreaWorkingCopy projectArea, QueryAttributePresentation presentation)
        {
            InitializeComponent();
            this.projectArea = projectArea;

            // A null name results when the values hold no "parameterVariable" entry.
            this.parameterName = GetParameterName(presentation.AttributeExpressionDTO.Values);
            this.UpdateTitleAndOptions(presentation);
        }

        private void UpdateTitleAndOptions(QueryAttributePresentation presentation)
        {
            // Title reads as the bold attribute label, two spaces, then the italic operator label.
            this.TitleBlock.Inlines.Add(new System.Windows.Documents.Bold(new System.Windows.Documents.Run(presentation.Label)));
            this.TitleBlock.Inlines.Add(new System.Windows.Documents.Run("  "));
            this.TitleBlock.Inlines.Add(new System.Windows.Documents.Italic(new System.Windows.Documents.Run(presentation.AttributeExpressionDTO.Operator.Label)));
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
                if (!string.IsNullOrEmpty(dto.Id) && dto.Id.Equals("parameterVariable"))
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

        public List<VariableDTO> UpdateSelectedVariables()
        {
            // Returns null rather than an empty list, so callers must handle null.
            return null;
        }

        public List<string> UpdateSelectedValues()
        {
            List<string> result = new List<string>();
            string value = WidgettextBox.Text;

            if (System.String.IsNullOrEmpty(value))
            {
                // Empty input gives null, while non-empty input in which every entry is invalid
                // gives an empty list.
                return null;
            }

            // A comma always separates entries, so "1,5" yields the two pieces "1" and "5". The
            // pieces are passed to the converter untrimmed.
            string[] numbers = value.Split(',');
            bool isValid;
            foreach (string number in numbers)
            {
                string convertedValue = DecimalUtilsLocale.ConvertToRaw(number, out isValid);
                // Entries that DecimalUtilsLocale reports as invalid are dropped silently; the
                // remaining values keep their input order.
                if (isValid)
                {
                    result.Add(convertedValue);
                }
            }

            return result;

        }

        #endregion
    }
}
