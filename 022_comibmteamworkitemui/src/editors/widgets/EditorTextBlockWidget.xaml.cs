/*
 * Shows a work item attribute as read-only text and never sends a value back. SetWidgetDataContext
 * takes only a ContentDTO, while SetWidgetCurrentValue turns several value shapes into one display
 * string. These shapes are a UI item (a label, or a short time when its Id parses as a date), a
 * contributor name, raw content, or a work item shown as its id and summary. The event hooks,
 * SetWidgetModifiedValue and UpdateSaveDataInEditorTab are empty. Edits are never recorded, and
 * the editor tab receives no save data from this widget.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.workitem.query.rest.dto;
using System.Web;
using com.ibm.team.workitem.ui.editors.presentation;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// Editor TextBlock Widget
    /// </summary>
    public partial class EditorTextBlockWidget : UserControl, IWorkItemEditorWidget
    {
        /// <summary>
        /// Constructs EditorTextBlockWidget
        /// </summary>
        public EditorTextBlockWidget()
        {
            this.InitializeComponent();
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

        /// <summary>
        /// Nothing in this class assigns this flag, so it stays false unless a caller sets it.
        /// </summary>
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

        /// <summary>
        /// The label associated to the widget
        /// </summary>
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
        /// Return true as this is a composite which has icon or switch display and the orientation is always horizontal.
        /// </summary>
        /// <returns>true</returns>
        public bool IsLabelOrientationHorizontal()
        {
            return true;
        }

        /// <summary>
        /// Subscribes to events
        /// </summary>
        public void SubscribeToEvents()
        {
        }

        /// <summary>
        /// UnSubscribe to Events
        /// </summary>
        public void UnSubscribeToEvents()
        {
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
            // Any context other than a ContentDTO, including null, leaves the previous text in
            // place and IsValueSet false.
            ContentDTO widgetData = context as ContentDTO;
            this.IsValueSet = false;
            if (widgetData != null)
            {
                this.WidgetTextBlock.Text = widgetData.Content;
                this.IsValueSet = true;
            }
        }

        /// <summary>
        /// Sets the TextBlock with the given value.
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetWidgetCurrentValue(object value)
        {
            // Cleared first, so a value of an unhandled type, or null, leaves the old text shown
            // and reports no value.
            this.IsValueSet = false;
            if (value is UIItemDTO)
            {
                UIItemDTO guiValue = value as UIItemDTO;
                this.WidgetTextBlock.Text = guiValue.Label;
                DateTime dt;
                // The Id is tried as a date; when it parses, the label is replaced by the
                // short-time form from DateUtils. Otherwise the label stays.
                if (DateTime.TryParse(guiValue.Id, out dt))
                {
                    this.WidgetTextBlock.Text = DateUtils.FormatTimeToShortTime(dt);
                }
                // A label alone does not count as a value; only a non-null Id does.
                if (guiValue.Id != null)
                {
                    this.IsValueSet = true;
                }
            }
            else if (value is ContributorDTO)
            {
                ContributorDTO guiValue = value as ContributorDTO;
                this.WidgetTextBlock.Text = guiValue.Name;
                // The name is still shown for the "unassigned" contributor, but that case is not
                // counted as a set value.
                if (guiValue.UserId != "unassigned")
                {
                    this.IsValueSet = true;
                }
            }            
            else if (value is ContentDTO)
            {
                ContentDTO guiValue = value as ContentDTO;
                this.WidgetTextBlock.Text = guiValue.Content;
                // An empty string still counts as set here; only a null Content does not.
                if (guiValue.Content != null)
                {
                    this.IsValueSet = true;
                }
            }
            else if(value is WorkItemDTO)
            {
                // Failures while reading the work item attributes are traced and swallowed, so the
                // text block keeps whatever it had before.
                try
                {
                    WorkItemDTO workItem = (WorkItemDTO)value;
                    AttributeEntry[] attributes = workItem.Attributes;
                    if (attributes != null)
                    {
                        // Both parts default to empty, so a work item without an id or summary
                        // entry still formats, with blanks in those places.
                        string id = string.Empty;
                        string summary = string.Empty;
                        foreach (AttributeEntry attrib in attributes)
                        {
                            switch (attrib.Key)
                            {
                                case "id":
                                    UIItemDTO idValue = attrib.Value as UIItemDTO;
                                    if(idValue != null)
                                       id = idValue.Id;
                                    break;
                                case "summary":
                                    ContentDTO contentDTO = attrib.Value as ContentDTO;
                                    if (contentDTO != null)
                                    {
                                        // Null or empty content is kept as it is; anything else is
                                        // HTML-decoded. For example, "a &amp; b" is shown as "a &
                                        // b".
                                        summary = String.IsNullOrEmpty(contentDTO.Content) ? contentDTO.Content : HttpUtility.HtmlDecode(contentDTO.Content);
                                    }
                                    break;
                            }
                        }

                        // The id goes in as format argument 0 and the summary as argument 1 of the
                        // resource format string.
                        this.WidgetTextBlock.Text = string.Format(WorkItemUIResources.WI_HISTORY_ITEM_DISPLAY_FORMAT, id, summary);
                    }
                }
                catch (Exception e)
                {
                    com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, 
                        "Error while setting work item value EditorTextBlockWidget:SetWidgetCurrentValue" + 
                        e.Message);
                }
                // Set after the try block, so a work item value counts as set even when its
                // attributes are null or reading them failed.
                this.IsValueSet = true;
            }
        }

        /// <summary>
        /// Does nothing, because this widget offers no editing.
        /// </summary>
        public void SetWidgetModifiedValue(object context)
        { 
        }

        /// <summary>
        /// Update the save data in editor tab
        /// </summary>
        public virtual void UpdateSaveDataInEditorTab()
        {
        }
    }
}
