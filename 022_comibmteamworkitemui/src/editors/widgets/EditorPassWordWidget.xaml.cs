/*
 * Edits a password-type work item attribute through a password box and never shows a stored value,
 * because loading a current value only clears the box. Typing flags the widget as modified and
 * marks the editor tab's page dirty. UpdateSaveDataInEditorTab later copies the typed text into
 * the tab's save data and clears the flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.dialogs;
using com.ibm.team.workitem.common.query;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.common;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// Interaction logic for EditorPassWordWidget.xaml
    /// </summary>
    public partial class EditorPassWordWidget : UserControl, IWorkItemEditorWidget
    {
        public EditorPassWordWidget()
        {
            InitializeComponent();
        }

        private void OnEditorTextBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Without an editor tab, keystrokes are ignored and IsModified stays false, so nothing
            // would be saved later.
            if (null != EditorTab)
            {
                IsModified = true;
                EditorTab.SetPageDirty(e);
            }
        }

        #region IWorkItemEditorWidgetMembers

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


        public void SetWidgetDataContext(object context)
        {
        }

        /// <summary>
        /// The context is ignored, so the box always starts empty whatever value the attribute
        /// holds.
        /// </summary>
        public void SetWidgetCurrentValue(object context)
        {
            EditorTextBox.Clear();
            // Resetting after the clear means a change notification raised by clearing cannot
            // leave the widget flagged as modified.
            IsModified = false;
        }

        public void SetWidgetModifiedValue(object context)
        {
        }


        public void UpdateSaveDataInEditorTab()
        {
            // Unmodified widgets push nothing, so an untouched box never overwrites the stored
            // password with an empty one.
            if (IsModified)
            {
                string tempPassWord = EditorTextBox.Password;
                if (null != EditorTab)
                {
                    // A null or empty password is normalised to String.Empty.
                    EditorTab.UpdateSaveAttributeData(AttributeIdentifier, String.IsNullOrEmpty(tempPassWord) ? String.Empty : tempPassWord);
                }
                // The flag is reset even when there was no tab to receive the value, so that text
                // is dropped.
                IsModified = false;
            }
        }

        #endregion
    }
}
