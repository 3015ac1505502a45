/*
 * Query parameter widgets for three attribute kinds. ContributorWidget and ApprovalStateWidget add
 * nothing of their own: each passes the project area and presentation straight to ListWidget,
 * whose list behaviour they take over. BooleanWidget builds its own bordered panel, with the
 * attribute label in bold, the operator label in italics when there is one, and a Yes/No pair of
 * radio buttons. Its parameter name is read once from the presentation's values, while
 * UpdateSelectedValues reads the buttons anew each time it is called.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using com.ibm.team.process.common;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.ui.wizards.queryparameter.widgets
{
    /// <summary>
    /// A contributor parameter: the contributors the server offers for the attribute, chosen from
    /// a list (the list widget's behaviour).
    /// </summary>
    public class ContributorWidget : ListWidget
    {
        public ContributorWidget(ProjectAreaWorkingCopy projectArea, QueryAttributePresentation presentation)
            : base(projectArea, presentation)
        {
        }
    }

    /// <summary>
    /// An approval state parameter: the approval states the server offers for the attribute,
    /// chosen from a list (the list widget's behaviour).
    /// </summary>
    public class ApprovalStateWidget : ListWidget
    {
        public ApprovalStateWidget(ProjectAreaWorkingCopy projectArea, QueryAttributePresentation presentation)
            : base(projectArea, presentation)
        {
        }
    }

    /// <summary>
    /// A boolean parameter: Yes or No. The value is "true" or "false"; nothing chosen gives null.
    /// </summary>
    public class BooleanWidget : UserControl, IQueryAttributeWidget
    {
        /// <summary>
        /// Set once in the constructor; null when no presentation value carries the
        /// parameterVariable id.
        /// </summary>
        private readonly string parameterName;
        private readonly RadioButton yesButton;
        private readonly RadioButton noButton;

        public BooleanWidget(ProjectAreaWorkingCopy projectArea, QueryAttributePresentation presentation)
        {
            parameterName = GetParameterName(presentation.AttributeExpressionDTO.Values);

            TextBlock title = new TextBlock { Margin = new Thickness(5), TextWrapping = TextWrapping.Wrap };
            title.Inlines.Add(new Bold(new Run(presentation.Label)));
            title.Inlines.Add(new Run("  "));
            if (presentation.AttributeExpressionDTO.Operator != null)
            {
                title.Inlines.Add(new Italic(new Run(presentation.AttributeExpressionDTO.Operator.Label)));
            }

            // WPF makes radio buttons with the same GroupName exclusive across the whole window,
            // so a fresh GUID per instance keeps two boolean widgets on one page from clearing
            // each other.
            string group = "boolean" + Guid.NewGuid().ToString("N");
            // The buttons show bool.TrueString and bool.FalseString ("True", "False"), while
            // UpdateSelectedValues returns the lowercase "true" and "false".
            yesButton = new RadioButton { Content = bool.TrueString, GroupName = group, Margin = new Thickness(10, 0, 10, 0) };
            noButton = new RadioButton { Content = bool.FalseString, GroupName = group, Margin = new Thickness(10, 0, 10, 0) };
            StackPanel choices = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5) };
            choices.Children.Add(yesButton);
            choices.Children.Add(noButton);

            StackPanel panel = new StackPanel();
            panel.Children.Add(title);
            panel.Children.Add(choices);
            Content = new Border { BorderBrush = System.Windows.Media.Brushes.Gray, BorderThickness = new Thickness(1), Margin = new Thickness(2), Child = panel };
        }

        public string ParameterName
        {
            get { return parameterName; }
        }

        /// <summary>A boolean parameter offers no variables.</summary>
        public List<VariableDTO> UpdateSelectedVariables()
        {
            return null;
        }

        public List<string> UpdateSelectedValues()
        {
            // IsChecked is a nullable bool, hence the comparison with true; when neither button is
            // checked, as right after construction, the method returns null rather than an empty
            // list.
            if (yesButton.IsChecked == true)
            {
                return new List<string> { "true" };
            }
            if (noButton.IsChecked == true)
            {
                return new List<string> { "false" };
            }
            return null;
        }

        /// <summary>
        /// Scans in order and returns the Name of the first value whose Id is exactly
        /// "parameterVariable"; a null array or no match gives null.
        /// </summary>
        private static string GetParameterName(UIItemDTO[] values)
        {
            if (values == null)
            {
                return null;
            }
            foreach (UIItemDTO value in values)
            {
                if (!String.IsNullOrEmpty(value.Id) && value.Id.Equals("parameterVariable"))
                {
                    return value.Name;
                }
            }
            return null;
        }
    }
}
