/*
 * A WPF control that shows one work item attribute as a single text value, which the user can pick
 * from a value set dialog or clear. The editor tab first resets it with SetWidgetDataContext, then
 * loads the stored value with SetWidgetCurrentValue, which leaves it unmodified. Later edits set
 * IsModified and mark the tab's page dirty. UpdateSaveDataInEditorTab then hands the displayed
 * text to the tab for saving.
 */
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.rest.dto;
using System; 
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    public partial class EditorValuesetPickerWidget : UserControl , IWorkItemEditorWidget
    {
        public EditorValuesetPickerWidget()
        {
            InitializeComponent();
        }

        public IWorkItemEditorTab EditorTab { get; set; }

        public string AttributeIdentifier { get; set; }

        public string WidgetIdentifier { get; set; }

        /// <summary>
        /// Set by the picker, delete and modified-value paths; cleared when a current value is
        /// loaded and after the text is handed to the tab.
        /// </summary>
        public bool IsModified { get; set; }

        /// <summary>
        /// Becomes true whenever non-empty content is shown through the two value setters.
        /// </summary>
        public bool IsValueSet { get; set; }

        public TextBlock LabelContainer { get; set;  }

        public DetailsAttribute ControlAttribute { get; set; }

        public bool IsLabelOrientationHorizontal()
        {           
            return true;
        }

        public bool HasIconDisplay()
        {
            return false;
        }

        public virtual void SetWidgetDataContext(object context)
        {
            // IsModified is left as it was; only the text and IsValueSet are reset.
            ItemTextBox.Text = string.Empty;
            IsValueSet = false;
        }

        public virtual void SetWidgetCurrentValue(object context)
        {
            ContentDTO value = context as ContentDTO;              
            // A null, non-ContentDTO or empty value keeps whatever text is already shown, but
            // IsModified is still cleared below.
            if (value != null && !string.IsNullOrEmpty(value.Content))
            {
                ItemTextBox.Text = value.Content;
                IsValueSet = true;
            }
            IsModified = false;
        }

        public void SetWidgetModifiedValue(object context)
        {
            ContentDTO value = context as ContentDTO;
            // Empty or missing content is ignored completely, so it neither changes the text nor
            // dirties the page.
            if (value != null && !string.IsNullOrEmpty(value.Content))
            {
                ItemTextBox.Text = value.Content;
                IsValueSet = true;
                IsModified = true;
                EditorTab.SetPageDirty(new EventArgs());
            }
        }
        
        public virtual void UpdateSaveDataInEditorTab()
        {                         
            // Clearing the flag after the hand-off means a second call with no new edit sends
            // nothing.
            if (IsModified)
            {
                EditorTab.UpdateSaveAttributeData(AttributeIdentifier, ItemTextBox.Text);
                IsModified = false;
            }
        }
                        
        private void EditImage_Click(object sender, RoutedEventArgs e)
        {
            OpenWorkItemEditorData data = EditorTab.GetEditorData();
            if (data == null) {
                return;
            }
            // The Type object's identifier wins, and TypeId is used only when Type is null.
            string workItemType = data.Type != null ? data.Type.Identifier : data.TypeId;

            ValuesetPickerDialog dialog;
            // A new work item passes a null item id, while an existing one passes its ItemId.
            if (data.IsNewFlagOn)
            {
                dialog = new ValuesetPickerDialog(this,
                                                  ControlAttribute.Label,
                                                  AttributeIdentifier,
                                                  EditorTab.GetEditorData().ProjectArea,
                                                  workItemType,
                                                  null);
            }
            else
            {
                dialog = new ValuesetPickerDialog(this,
                                                  ControlAttribute.Label,
                                                  AttributeIdentifier,
                                                  EditorTab.GetEditorData().ProjectArea,
                                                  workItemType,
                                                  data.ItemId);
            }
            
            WPFUtil.ShowModalDialog(dialog);
            // DialogResult is nullable, so only an explicit true applies the chosen label; a
            // cancelled or closed dialog leaves the text as it was.
            if (dialog.DialogResult.HasValue && dialog.DialogResult.Value)
            {
                ItemTextBox.Text = dialog.GetSelectedLabel();
                EditorTab.SetPageDirty(e);
                IsModified = true;
            }            
        }

        private void DeleteImage_Click(object sender, RoutedEventArgs e)
        {
            // Clearing text that is already empty does not dirty the page.
            if (!string.IsNullOrEmpty(ItemTextBox.Text))
            {
                ItemTextBox.Text = string.Empty;
                EditorTab.SetPageDirty(e);
                IsModified = true;
            }
        }
    }
}
