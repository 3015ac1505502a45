using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.editors.presentation;
using System.Web;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// Editor Text Attribute Widget
    /// </summary>
    public partial class EditorTextAttributeWidget : UserControl, IWorkItemEditorWidget
    {
        /// <summary>
        /// Constructs EditorTextAttributeWidget
        /// </summary>
        public EditorTextAttributeWidget()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Subscribes to events
        /// </summary>
        public void SubscribeToEvents()
        {
            this.EditorTextBox.TextChanged += new TextChangedEventHandler(EditorTextBox_TextChanged);            
        }

        /// <summary>
        /// Notifies Editor Tab to enable Save button when text is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void EditorTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (EditorTab != null)
            {
                this.EditorTab.SetPageDirty(e);
            }
            this.IsModified = true;
        }

        /// <summary>
        /// UnSubscribe to Events
        /// </summary>
        public void UnSubscribeToEvents()
        {
            this.EditorTextBox.TextChanged -= new TextChangedEventHandler(EditorTextBox_TextChanged);
        }

        /// <summary>
        /// Returns false as this widget doesn't have icon/switch display
        /// </summary>
        /// <returns>false</returns>
        public bool HasIconDisplay()
        {
            return false;
        }

        /// <summary>
        /// Sets Widget's data context
        /// </summary>
        /// <param name="context">data context</param>
        public virtual void SetWidgetDataContext(object context)
        {
            // Unsubscribe to events
            UnSubscribeToEvents();

            // Only a string context is shown; any other type leaves IsValueSet false and the box
            // keeps its previous text.
            string widgetData = context as string;
            this.IsValueSet = false;
            if (!string.IsNullOrEmpty(widgetData))
            {
                this.EditorTextBox.Text = widgetData;
                this.IsValueSet = true;
            }

            // Subscribe to events
            SubscribeToEvents();
        }

        /// <summary>
        /// Sets Widget's Current Value
        /// </summary>
        /// <param name="context">current value</param>
        public virtual void SetWidgetCurrentValue(object context)
        {
            // Unsubscribe to events
            UnSubscribeToEvents();

            // Events are detached first so loading the stored value does not mark the page dirty
            // through TextChanged.
            ContentDTO contentObject = context as ContentDTO;
            if (contentObject != null)
            {
                this.EditorTextBox.Text = contentObject.Content;
                if (contentObject.IsHTML)
                {
                    // HTML content replaces the plain assignment above, so the box always shows
                    // decoded text, never markup.
                    this.EditorTextBox.Text = HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(contentObject.Content));
                }
                this.IsValueSet = true;

                // EditorTab must be set here; unlike the TextChanged handler this path does not
                // check it for null.
                ContentDTO nullValue = WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(this.AttributeIdentifier, this.EditorTab.GetEditorData().ProjectArea) as ContentDTO;

                // A value equal to the attribute's configured null value counts as unset, e.g. a
                // null value of "none" with content "none" leaves IsValueSet false. An empty null
                // value never matches.
                if ((nullValue != null) &&
                    (!String.IsNullOrEmpty(nullValue.Content)) &&
                    (nullValue.Content == contentObject.Content))
                {
                    this.IsValueSet = false;
                }

            }

            // subscribe to events
            SubscribeToEvents();

            // Reset modified flag
            this.IsModified = false;
        }

        /// <summary>
        /// Set Widget's modified value
        /// </summary>
        /// <param name="context">modified value</param>
        public void SetWidgetModifiedValue(object context)
        {
            // Unsubscribe to events
            UnSubscribeToEvents();
            
            // Set the modified value
            ContentDTO contentObject = context as ContentDTO;
            // Same decoding and null-value rule as SetWidgetCurrentValue, but this path marks the
            // page dirty and the widget modified.
            if (contentObject != null)
            {
                this.EditorTextBox.Text = contentObject.Content;
                if(contentObject.IsHTML)
                {
                    this.EditorTextBox.Text = HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(contentObject.Content));
                }
                this.IsValueSet = true;

                // Content dto and dependant fields.
                ContentDTO nullValue = WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(this.AttributeIdentifier, this.EditorTab.GetEditorData().ProjectArea) as ContentDTO;

                if ((nullValue != null) && 
                    (!String.IsNullOrEmpty(nullValue.Content)) && 
                    (nullValue.Content == contentObject.Content))
                {
                    this.IsValueSet = false;
                }

            }

            // subscribe to events
            SubscribeToEvents();

            // set editor page dirty
            EditorTab.SetPageDirty(new System.EventArgs());

            this.IsModified = true;
        }

        /// <summary>
        /// Update the save data in editor tab
        /// </summary>
        public virtual void UpdateSaveDataInEditorTab()
        { 
            // Only edited text is handed back, and the flag is cleared afterwards so a second save
            // call sends nothing.
            if (IsModified)
            {
                string modifiedValue = this.EditorTextBox.Text;
                
                if (this.EditorTab != null)
                {
                    // The text is passed as typed, without HTML encoding, unlike
                    // EditorTextBoxWidget.
                    this.EditorTab.UpdateSaveAttributeData(this.AttributeIdentifier, modifiedValue);
                }
                IsModified = false;
            }
        }

        #region IWorkItemEditorWidget Members

        public com.ibm.team.workitem.ui.editors.tabcontrols.IWorkItemEditorTab EditorTab
        {
            get;
            set;
        }

        public string AttributeIdentifier
        {
            get;
            set;
        }

        public string WidgetIdentifier
        {
            get;
            set;
        }

        public bool IsModified
        {
            get;
            set;
        }

        public bool IsValueSet
        {
            get;
            set;
        }
        public TextBlock LabelContainer
        {
            get;
            set;
        }

        /// <summary>
        /// The details attribute linked to the widget
        /// </summary>
        public DetailsAttribute ControlAttribute
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Return false as this doesnt have icon or switch display and the orientation is other than horizontal.
        /// </summary>
        /// <returns>false</returns>
        public virtual bool IsLabelOrientationHorizontal()
        {
            return false;
        }

        /// <summary>
        /// Keeps a 10-pixel margin inside the grid, e.g. a 200 by 100 grid gives a 190 by 90 box;
        /// at 20 pixels or less the size is left alone so it never goes negative.
        /// </summary>
        private void WidgetListBoxGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.WidgetListBoxGrid.ActualHeight > 20)
                this.EditorTextBox.Height = this.WidgetListBoxGrid.ActualHeight - 10;
            if (this.WidgetListBoxGrid.ActualWidth > 20)
                this.EditorTextBox.Width = this.WidgetListBoxGrid.ActualWidth - 10;
        }
    }
}
