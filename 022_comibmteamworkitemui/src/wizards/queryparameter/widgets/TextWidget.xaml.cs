/*
 * Provides a plain text entry widget for a query parameter, with parsing chosen by the
 * presentation type. The constructor records whether the type is integer or decimal and writes the
 * title. UpdateSelectedValues later turns the box text into values: one locale-converted decimal,
 * comma-separated integers, or comma-separated raw strings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.resources;
using System.Windows.Documents;

namespace com.ibm.team.workitem.ui.wizards.queryparameter.widgets
{
    /// <summary>
    /// Interaction logic for TextWidget.xaml
    /// </summary>
    public partial class TextWidget : UserControl, IQueryAttributeWidget
    {
        private com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea;
        private string parameterName;
        /// <summary>
        /// Set from the presentation types "integer" and "decimal"; at most one can be true, and
        /// when neither is, the text segments are passed through unchecked.
        /// </summary>
        private bool isIntegerOnly;
        private bool isDecimal;

        public TextWidget(com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea, QueryAttributePresentation presentation)
        {
            InitializeComponent();
            this.projectArea = projectArea;
            parameterName = GetParameterName(presentation.AttributeExpressionDTO.Values);
            isIntegerOnly = presentation.Type != null && presentation.Type.Equals("integer");
            isDecimal = presentation.Type != null && presentation.Type.Equals("decimal");

            UpdateTitleAndOptions(presentation);
            if (isIntegerOnly)
            {
                // Only integer parameters get the tooltip.
                WidgettextBox.ToolTip = WorkItemUIResources.Query_IntegerWidget_Tooltip;
            }
        }

        private void UpdateTitleAndOptions(QueryAttributePresentation presentation)
        {
            TitleBlock.Inlines.Add(new Bold(new Run(presentation.Label)));
            TitleBlock.Inlines.Add(new Run("  "));
            TitleBlock.Inlines.Add(new Italic(new Run(presentation.AttributeExpressionDTO.Operator.Label)));
        }

        private String GetParameterName(UIItemDTO[] dtoArrary)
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

        #region IQueryAttributeWidget members
        public String ParameterName
        {
            get
            {
                return parameterName;
            }
        }

        public List<VariableDTO> UpdateSelectedVariables()
        {
            return null;
        }

        public List<String> UpdateSelectedValues()
        {
            List<String> values = new List<String>();
            String content = WidgettextBox.Text;
            // Returns null for an empty box; the other branches return a list, which may be empty.
            if (String.IsNullOrEmpty(content)) {
                return null;
            }

            // The whole text is converted as one value, without splitting on commas; if the
            // conversion fails, an empty list is returned.
            if (isDecimal)
            {
                bool ok;
                string raw = DecimalUtilsLocale.ConvertToRaw(content, out ok);
                if (ok)
                {
                    values.Add(raw);
                }
                return values;
            }

            String[] contentvalues = content.Split(',');

            // Segments are kept untrimmed. Int32.TryParse accepts surrounding white space, so "1,
            // 2, x" yields "1" and " 2" (space kept) and drops "x".
            foreach (String value in contentvalues)
            {
                if (isIntegerOnly)
                {
                    int parsedValue;
                    if (Int32.TryParse(value, out parsedValue))
                    {
                        values.Add(value);
                    }
                }
                else
                {
                    // Other types keep every segment, blanks included: "a,,b" gives "a", "" and
                    // "b".
                    values.Add(value);
                }
            }

            return values;
        }
        #endregion
    }
}
