/*
 * Lets the user pick an external compare tool and edit its compare and merge executables and
 * arguments, and decide whether properties are compared internally, externally or after a prompt.
 * Bindings are not pushed automatically: InitializeOptions pulls values from the DataContext into
 * the controls, and UpdateSource writes them back only after both executable paths pass
 * validation. Changing the tool or restoring defaults refills the fields through PopulateFields,
 * which also keeps the merge checkbox and the enabled state of the merge controls in step. The
 * ValidationRule classes accept an empty path or a path to an existing file, each with its own
 * error text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.IO;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.util;
using System.Globalization;
using com.ibm.team.scm.ui.resources;
using System.Windows.Forms;

namespace com.ibm.team.scm.ui.usercontrols
{
    /// <summary>
    /// Interaction logic for ExternalCompareOptionsControl.xaml
    /// </summary>
    public partial class ExternalCompareOptionsControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Stored values for IExternalCompareOptions.CompareProperties; InitializeOptions and
        /// UpdateSource map each one to a radio button.
        /// </summary>
        private const string COMPARE_PROPERTIES_ALWAYS = "always"; //$NON-NLS-1$
        private const string COMPARE_PROPERTIES_NEVER = "never"; //$NON-NLS-1$
        private const string COMPARE_PROPERTIES_PROMPT = "prompt"; //$NON-NLS-1$

        public ExternalCompareOptionsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when nothing is selected or when the selected item is not an IExternalCompareTool.
        /// </summary>
        private IExternalCompareTool SelectedTool
        {
            get
            {
                return ToolsBox.SelectedItem as IExternalCompareTool;
            }
        }

        /// <summary>
        /// Must run after DataContext is set, because bindings are refreshed explicitly here rather
        /// than on change.
        /// </summary>
        public void InitializeOptions()
        {
            ExternalCheckBox.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();
            // ItemsSource is refreshed before SelectedItem so the selection is matched against the
            // freshly loaded list of tools.
            ToolsBox.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
            ToolsBox.GetBindingExpression(System.Windows.Controls.Primitives.Selector.SelectedItemProperty).UpdateTarget();

            // Null, when DataContext is not IExternalCompareOptions, or any unknown value falls
            // through to the prompt button. For example, "always" checks UseInternalRadioButton
            // and "never" checks UseExternalRadioButton.
            String compareProp = GetCompareProperty();
            switch (compareProp)
            {
                case COMPARE_PROPERTIES_ALWAYS:
                    UseInternalRadioButton.IsChecked = true;
                    break;
                case COMPARE_PROPERTIES_NEVER:
                    UseExternalRadioButton.IsChecked = true;
                    break;
                default:
                    PromptRadioButton.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Returns false and stops writing as soon as either executable path fails validation, so
        /// no later field is written to the DataContext; returns true once every field has been
        /// pushed.
        /// </summary>
        public bool UpdateSource()
        {
            // Update file content compare executable first and check for errors
            CompareTextBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
            // True here means the compare path has no validation errors.
            bool errors = Validation.GetErrors(CompareTextBox).Count == 0;
            if (!errors)
            {
                return false;
            }

            // If merge should not be enabled then clear the merge options.
            if (MergeCheckBox.IsChecked == false)
            {
                // Merge text is cleared before it is pushed, so an unchecked merge stores empty
                // values, which the validation rule accepts.
                ClearMergeText();
            }
            // Update file content merge executable and check for errors
            MergeTextBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
            errors = Validation.GetErrors(MergeTextBox).Count == 0;
            if (!errors)
            {
                return false;
            }

            // Update other fields
            ExternalCheckBox.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).UpdateSource();
            Type type = DataContext.GetType();
            // The selected tool is written through reflection: the DataContext property whose name
            // is ToolsBox.SelectedValuePath receives SelectedValue. The call fails if DataContext
            // has no such property.
            PropertyInfo prop = type.GetProperty(ToolsBox.SelectedValuePath);
            prop.SetValue(DataContext, ToolsBox.SelectedValue, null);
            CompareLocalArgumentsTextBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
            CompareRemoteArgumentsTextBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
            MergeCheckBox.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).UpdateSource();
            MergeArgumentsTextBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();

            // CompareProperties is saved only for an IExternalCompareOptions DataContext; with any
            // other DataContext the radio choice is dropped.
            if (DataContext is IExternalCompareOptions)
            {
                IExternalCompareOptions options = DataContext as IExternalCompareOptions;
                if (UseInternalRadioButton.IsChecked == true)
                {
                    options.CompareProperties = COMPARE_PROPERTIES_ALWAYS;
                }
                else if (UseExternalRadioButton.IsChecked == true)
                {
                    options.CompareProperties = COMPARE_PROPERTIES_NEVER;
                }
                else
                {
                    options.CompareProperties = COMPARE_PROPERTIES_PROMPT;
                }
            }
            return true;
        }

        private String GetCompareProperty()
        {
            if (DataContext is IExternalCompareOptions)
            {
                IExternalCompareOptions options = DataContext as IExternalCompareOptions;
                return options.CompareProperties;
            }
            return null;
        }

        private void BrowseExecutable(System.Windows.Controls.TextBox textBox)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            // The current text, which may be a full file path, becomes the start location; an
            // empty box starts in Program Files.
            fileDialog.InitialDirectory = String.IsNullOrEmpty(textBox.Text) ? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) : textBox.Text;
            fileDialog.Filter = SCMUILibraryResources.ALL_FILES_FILTER;
            // Restores the process's current directory after the dialog closes.
            fileDialog.RestoreDirectory = true;
            // Any result other than Cancel replaces the text box content with the chosen file.
            if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
            {
                textBox.Text = fileDialog.FileName;
            }
        }

        /// <summary>
        /// A null tool leaves every field unchanged.
        /// </summary>
        private void PopulateFields(IExternalCompareTool tool)
        {
            if (tool != null)
            {
                // Compare executable
                CompareTextBox.Text = tool.TwoWayExecutable;
                // Clears validation errors left by the previous text, since the new value is not
                // validated until UpdateSource.
                Validation.ClearInvalid(CompareTextBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                CompareLocalArgumentsTextBox.Text = tool.TwoWayLocalArguments;
                CompareRemoteArgumentsTextBox.Text = tool.TwoWayRemoteArguments;
                // Merge executable
                if (tool.SupportsMerge)
                {
                    MergeTextBox.Text = tool.ThreeWayExecutable;
                    MergeArgumentsTextBox.Text = tool.ThreeWayArguments;
                }
                else
                {
                    // A tool without merge support gets empty merge fields; its merge checkbox is
                    // unchecked and the merge controls are disabled below.
                    ClearMergeText();
                }
                Validation.ClearInvalid(MergeTextBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                MergeCheckBox.IsChecked = tool.SupportsMerge;
                EnableMergeText(tool.SupportsMerge);
            }
        }

        private void EnableMergeText(bool supportsMerge)
        {
            MergeTextBox.IsEnabled = supportsMerge;
            MergeArgumentsTextBox.IsEnabled = supportsMerge;
            MergeBrowseButton.IsEnabled = supportsMerge;
        }

        private void ClearMergeText()
        {
            MergeTextBox.Clear();
            MergeArgumentsTextBox.Clear();
        }

        private void Browse_Click_1(object sender, RoutedEventArgs e)
        {
            BrowseExecutable(CompareTextBox);
        }

        private void Browse_Click_2(object sender, RoutedEventArgs e)
        {
            BrowseExecutable(MergeTextBox);
        }

        private void ToolsBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PopulateFields(SelectedTool);
        }

        private void RestoreDefaults_Click(object sender, RoutedEventArgs e)
        {
            // Defaults are looked up for the currently selected tool; a null result leaves the
            // fields as they are, but the radio buttons are still reset to prompt.
            IExternalCompareTool defaultTool = ExternalCompareTools.GetDefaultTool(SelectedTool);
            PopulateFields(defaultTool);
            PromptRadioButton.IsChecked = true;
            // The other two buttons are also set to false explicitly, so the reset does not rely
            // on radio grouping.
            UseInternalRadioButton.IsChecked = false;
            UseExternalRadioButton.IsChecked = false;
        }

        private void MergeCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) checkbox state counts as unchecked and disables the merge
            // controls.
            EnableMergeText(MergeCheckBox.IsChecked == true);
        }
    }

    /// <summary>
    /// A ValidationRule that checks for a valid path for external executables.
    /// </summary>
    public abstract class ExecutableValidationRule : ValidationRule
    {
        /// <summary>
        /// Supplies the message returned when the path names no existing file.
        /// </summary>
        public abstract String ErrorText { get; }

        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            // A null value is treated like an empty string and passes.
            String enteredString = value != null ? value.ToString() : null;
            // Empty input is valid, so a blank executable is allowed; otherwise the text must name
            // an existing file. For example, a path to a file that is not on disk returns false
            // with ErrorText.
            if (String.IsNullOrEmpty(enteredString) || File.Exists(enteredString))
            {
                return new ValidationResult(true, null);
            }
            else
            {
                return new ValidationResult(false, ErrorText);
            }
        }
    }

    /// <summary>
    /// A ValidationRule for the compare executables.
    /// </summary>
    public class CompareValidationRule : ExecutableValidationRule
    {
        public override String ErrorText
        {
            get
            {
                // Error text shown when the compare executable path does not exist.
                return SCMUILibraryResources.COMPARE_ERROR_TEXT;
            }
        }
    }

    /// <summary>
    /// A ValidationRule for the merge executables.
    /// </summary>
    public class MergeValidationRule : ExecutableValidationRule
    {
        public override String ErrorText
        {
            get
            {
                // Error text shown when the merge executable path does not exist.
                return SCMUILibraryResources.MERGE_ERROR_TEXT;
            }
        }
    }
}
