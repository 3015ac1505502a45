/*
 * Shows a query attribute's label and operator as a title and reads a free-text duration from a
 * text box as the value of a query parameter. The constructor builds the title and takes the
 * parameter name from the attribute expression's values. The caller later reads ParameterName,
 * UpdateSelectedVariables and UpdateSelectedValues. The typed text is split on commas into the
 * selected values, and this widget offers no variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.ui.wizards.queryparameter.widgets
{
    /// <summary>
    /// Interaction logic for DurationWidget.xaml
    /// </summary>
    public partial class DurationWidget : System.Windows.Controls.UserControl, IQueryAttributeWidget
    {
        private com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea;
        private string parameterName;

        /// <summary>
        ///Constructor
        /// </summary>
        /// <param name="projectArea"></param>
        /// <param name="presentation"></param>
        public DurationWidget(com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea, QueryAttributePresentation presentation)
        {
            // InitializeComponent must run first, because it creates TitleBlock and the other
            // elements named in the XAML that UpdateTitleAndOptions writes to.
            InitializeComponent();
            this.projectArea = projectArea;
            this.parameterName = GetParameterName(presentation.AttributeExpressionDTO.Values);
            UpdateTitleAndOptions(presentation);            
        }

        /// <summary>
        /// Update title and options
        /// </summary>
        /// <param name="presentation"></param>
        private void UpdateTitleAndOptions(QueryAttributePresentation presentation)
        {       
            // The title is the attribute label in bold, then two spaces, then the operator label
            // in italics.
            TitleBlock.Inlines.Add(new Bold(new Run(presentation.Label)));
            TitleBlock.Inlines.Add(new Run("  "));
            TitleBlock.Inlines.Add(new Italic(new Run(presentation.AttributeExpressionDTO.Operator.Label)));
        }
        /// <summary>
        /// Given a array of UIItemDTOs check value of id e.g. "parameterVariable" and return appropriate name
        /// </summary>
        /// <param name="dtoArrary"></param>
        private string GetParameterName(UIItemDTO[] dtoArrary)
        {
            // Returns the Name of the first item whose Id is exactly "parameterVariable" (the
            // match is case-sensitive). It returns null for a null or empty array, or when no item
            // matches.
            if (dtoArrary == null || dtoArrary.Length == 0)
            {
                return null;
            }
            foreach (UIItemDTO uiItemDTO in dtoArrary)
            {
                if (!String.IsNullOrEmpty(uiItemDTO.Id) && (uiItemDTO.Id.Equals("parameterVariable")))
                {
                    return uiItemDTO.Name;
                }
            }
            return null;
        }

        #region public methods to access parameter name, custom attributes and variable values

        public string ParameterName
        {
            get
            {
                return this.parameterName;
            }
        }

        public List<VariableDTO> UpdateSelectedVariables()
        {
            // The widget has no variable check boxes, so this always returns null.
            return null;
        }

        public List<string> UpdateSelectedValues()
        {          
            string durationText = WidgettextBox.Text;
            if (String.IsNullOrEmpty(durationText))
            {
                return null;
            }
            else
            {
                // Splits on commas without trimming or dropping blanks, so "1, 2," gives "1", " 2"
                // and "". Null or empty text returns null rather than an empty list.
                string[] durationArray = durationText.Split(new Char[] {','});
                return durationArray.ToList();
            }
        }
        #endregion
    }
}
