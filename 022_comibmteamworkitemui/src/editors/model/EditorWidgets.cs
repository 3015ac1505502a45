using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.tabcontrols;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    // The editor widgets of the attribute kinds that edit like an existing widget: a choice of
    // the attribute's values (combo box), a text (text box), rich text, a list of values, the
    // quick information of links, subscribers, approvals and attachments, or the time sheet.

    /// <summary>The work item type: a choice of the project area's types.</summary>
    public class EditorWorkItemTypeWidget : EditorComboBoxWidget { }

    /// <summary>A contributor attribute: a choice of the contributors it may take.</summary>
    public class EditorContributorComboWidget : EditorComboBoxWidget { }

    /// <summary>An enumeration shown as radio buttons: a choice of its literals.</summary>
    public class EditorRadioGroupWidget : EditorComboBoxWidget { }

    /// <summary>The resolution: a choice of the resolutions of the state.</summary>
    public class EditorResolutionTypeWidget : EditorComboBoxWidget { }

    /// <summary>The state: a choice of the states (and actions) the workflow allows.</summary>
    public class EditorStateTypeWidget : EditorComboBoxWidget { }

    /// <summary>Planned for: a choice of the iterations.</summary>
    public class EditorTargetComboWidget : EditorComboBoxWidget { }

    /// <summary>An item attribute: a choice of the items it may reference.</summary>
    public class EditorItemTypeWidget : EditorComboBoxWidget { }

    /// <summary>A duration, as text.</summary>
    public class EditorDurationTextBoxWidget : EditorTextBoxWidget { }

    /// <summary>The tags, as a text of tags separated by commas.</summary>
    public class EditorTagTextBoxWidget : EditorTextBoxWidget { }

    /// <summary>A timestamp, as text.</summary>
    public class EditorDateMonthPickerWidget : EditorTextBoxWidget { }

    /// <summary>A constraint date of a plan item, as text.</summary>
    public class EditorConstraintTimeWidget : EditorTextBoxWidget { }

    /// <summary>An integer: text that is saved only when it is a whole number.</summary>
    public class EditorIntegerWidget : EditorTextBoxWidget
    {
        public override void UpdateSaveDataInEditorTab()
        {
            int value;
            if (!IsModified || String.IsNullOrEmpty(EditorTextBox.Text) || Int32.TryParse(EditorTextBox.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value))
            {
                base.UpdateSaveDataInEditorTab();
            }
        }
    }

    /// <summary>The description or an HTML attribute: rich text.</summary>
    public class EditorRichTextWidget : EditorTextAttributeWidget { }

    /// <summary>A small HTML attribute: rich text.</summary>
    public class EditorSmallHTMLWidget : EditorTextAttributeWidget { }

    /// <summary>The wiki page of a plan item: rich text.</summary>
    public class EditorWikiTypeWidget : EditorTextAttributeWidget { }

    /// <summary>A static rich text of the presentation.</summary>
    public class EditorStaticHtmlTextWidget : EditorStaticTextWidget { }

    /// <summary>An enumeration list chosen in a picker.</summary>
    public class EditorEnumerationListPickerWidget : EditorEnumerationListWidget { }

    /// <summary>A list of strings.</summary>
    public class EditorStringListWidget : EditorEnumerationListWidget { }

    /// <summary>A list of items.</summary>
    public class EditorListAttributeWidget : EditorEnumerationListWidget { }

    /// <summary>A list of project and team areas.</summary>
    public class EditorProcessAreaListWidget : EditorEnumerationListWidget { }

    /// <summary>A list of work items.</summary>
    public class EditorWorkItemListWidget : EditorEnumerationListWidget { }

    /// <summary>The subscribers, as the quick information shows them.</summary>
    public class EditorSubscribersWidget : EditorQuickInformationWidget { }

    /// <summary>The approvals, as the quick information shows them.</summary>
    public class EditorApprovalWidget : EditorQuickInformationWidget { }

    /// <summary>The attachments, as the quick information shows them.</summary>
    public class EditorAttachmentWidget : EditorQuickInformationWidget { }

    /// <summary>The votes, as the quick information shows them.</summary>
    public class EditorVotingWidget : EditorQuickInformationWidget { }

    /// <summary>The time sheet entries of a work item.</summary>
    public class EditorTimeSheetWidget : EditorTimeSpentWidget { }

    /// <summary>A boolean attribute: a check box.</summary>
    public class EditorBooleanCheckBoxWidget : UserControl, IWorkItemEditorWidget
    {
        private readonly CheckBox checkBox = new CheckBox { VerticalAlignment = VerticalAlignment.Center };

        public EditorBooleanCheckBoxWidget()
        {
            Content = checkBox;
            checkBox.Checked += OnChanged;
            checkBox.Unchecked += OnChanged;
        }

        public IWorkItemEditorTab EditorTab { get; set; }
        public string AttributeIdentifier { get; set; }
        public string WidgetIdentifier { get; set; }
        public bool IsModified { get; set; }
        public bool IsValueSet { get; set; }
        public TextBlock LabelContainer { get; set; }
        public DetailsAttribute ControlAttribute { get; set; }

        public bool IsLabelOrientationHorizontal()
        {
            return true;
        }

        public bool HasIconDisplay()
        {
            return false;
        }

        private bool updating;

        private void OnChanged(object sender, RoutedEventArgs e)
        {
            if (!updating)
            {
                IsModified = true;
                if (EditorTab != null)
                {
                    EditorTab.SetPageDirty(EventArgs.Empty);
                }
            }
        }

        /// <summary>A bool, or a text, content or item whose id reads "true" or "false".</summary>
        private static bool? ToBool(object value)
        {
            string text = value is bool ? value.ToString() : value is string ? (string)value
                : value is ContentDTO ? ((ContentDTO)value).Content : value is UIItemDTO ? ((UIItemDTO)value).Id : null;
            bool result;
            return Boolean.TryParse(text, out result) ? result : null;
        }

        private void Show(object value)
        {
            updating = true;
            bool? state = ToBool(value);
            checkBox.IsChecked = state == true;
            IsValueSet = state.HasValue;
            updating = false;
        }

        public void SetWidgetDataContext(object context)
        {
            checkBox.Content = ControlAttribute != null && !ControlAttribute.IsLabelNeeded ? ControlAttribute.Label : null;
        }

        public void SetWidgetCurrentValue(object context)
        {
            Show(context);
            IsModified = false;
        }

        public void SetWidgetModifiedValue(object context)
        {
            Show(context);
            IsModified = true;
            if (EditorTab != null)
            {
                EditorTab.SetPageDirty(EventArgs.Empty);
            }
        }

        public void UpdateSaveDataInEditorTab()
        {
            if (IsModified && EditorTab != null)
            {
                EditorTab.UpdateSaveAttributeData(AttributeIdentifier, checkBox.IsChecked == true ? "true" : "false");
                IsModified = false;
            }
        }
    }
}
