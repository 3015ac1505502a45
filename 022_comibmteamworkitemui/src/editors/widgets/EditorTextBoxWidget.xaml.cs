/*
 * Edits one attribute as plain text, optionally with a regular-expression or number-range
 * validator as its data context. SetWidgetDataContext first builds that validator from
 * ControlAttribute's script value providers and then fills the box. SetWidgetCurrentValue loads
 * the stored value and clears IsModified. SetWidgetModifiedValue loads a changed value, marks the
 * page dirty and sets IsModified. Typing sets IsModified through the TextChanged handler.
 * UpdateSaveDataInEditorTab sends the HTML-encoded text to the tab and clears the flag. Every
 * setter detaches the TextChanged handler while it writes text, so text set from code is not taken
 * as a user edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.query.rest.dto;
using System.Web;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.foundation.json;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// Editor Text Box Widget
    /// </summary>
    public partial class EditorTextBoxWidget : UserControl, IWorkItemEditorWidget
    {
        /// <summary>
        /// Constructs EditorTextBoxWidget
        /// </summary>
        public EditorTextBoxWidget()
        {
            this.InitializeComponent();

        }

        /// <summary>
        /// Text Changed method, Notfies Editor Tab to Enable Save button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditorTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Detached while the tab is notified, so a text change made during SetPageDirty does
            // not re-enter this handler.
            UnSubscribeToEvents();
            // Without a tab, typing is not recorded as a modification, and
            // UpdateSaveDataInEditorTab will send nothing.
            if (this.EditorTab != null)
            {
                IsModified = true;
                this.EditorTab.SetPageDirty(e);
            }
            SubscribeToEvents();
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
        /// Set by typing or by SetWidgetModifiedValue, and cleared by SetWidgetCurrentValue and
        /// after a save push; it controls whether UpdateSaveDataInEditorTab sends anything.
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
        /// Set up value provider values and validators
        /// </summary>
        private void HandleValueProvidersandValidators()
        {
            // ControlAttribute is dereferenced, so it must be assigned before SetWidgetDataContext
            // runs. A null or empty provider list leaves DataContext untouched.
            List<ScriptvalueProvider> valueProvidersandValidators = this.ControlAttribute.GetScriptvalueProviders();
            if (valueProvidersandValidators == null || valueProvidersandValidators.Count < 1)
            {
                return;
            }

            foreach (ScriptvalueProvider vp in valueProvidersandValidators)
            {
                // The provider type string is compared against the enum member name, so the match
                // is exact and case-sensitive.
                if (vp.Type.Equals(ValueProviderType.validator.ToString()))
                {
                    JSONArray configList = vp.Configuration.Get("_children") as JSONArray;
                    // Only the first child of the configuration is read. Without one, the pattern
                    // stays "*" and the message stays empty.
                    if ("com.ibm.team.workitem.shared.common.internal.providers.RegularExpressionValidator".Equals(vp.ScriptClass))
                    {
                        String Match = "*";
                        String Message = string.Empty;

                        if (configList != null && configList.Count > 0)
                        {
                            JSONObject conf = configList[0] as JSONObject;

                            if (conf != null && conf.Count > 0)
                            {
                                if (conf.Contains("match"))
                                {
                                    // A non-string value becomes null through the as-cast and
                                    // replaces the default pattern.
                                    Match = conf.Get("match") as string;
                                }

                                if (conf.Contains("message"))
                                {
                                    Message = conf.Get("message") as string;
                                }
                            }

                        }

                        // Each matching validator overwrites DataContext, so when several are
                        // configured, the last one in the list is the one in effect.
                        RegexTextInput input = new RegexTextInput(string.Empty, Match, Message);
                        this.DataContext = input;

                    }
                    else if ("com.ibm.team.workitem.shared.common.internal.providers.NumberRangeValidator".Equals(vp.ScriptClass))
                    {
                        // Missing bounds leave the full int range. A bound that is present but
                        // fails to parse also leaves that end of the range open.
                        int minValue = int.MinValue;
                        int maxValue = int.MaxValue;
                        string message = string.Empty;

                        if (configList != null && configList.Count > 0)
                        {
                            JSONObject conf = configList[0] as JSONObject;

                            if (conf != null && conf.Count > 0)
                            {
                                if (conf.Contains("min"))
                                {
                                    int parsedMin;
                                    // A value that is not a string yields null through the
                                    // as-cast, which TryParse rejects, so it is treated like an
                                    // unparseable bound.
                                    if (Int32.TryParse(conf.Get("min") as string, out parsedMin))
                                    {
                                        minValue = parsedMin;
                                    }
                                }

                                if (conf.Contains("max"))
                                {
                                    int parsedMax;
                                    if (Int32.TryParse(conf.Get("max") as string, out parsedMax))
                                    {
                                        maxValue = parsedMax;
                                    }
                                }

                                if (conf.Contains("message"))
                                {
                                    message = conf.Get("message") as string;
                                }
                            }

                        }
                        // Starts with empty input; the bounds are inclusive or exclusive as
                        // IntValInput defines them.
                        IntValInput input = new IntValInput(string.Empty, minValue, maxValue, message);
                        this.DataContext = input;
                    }
                }
                else if (ValueProviderType.valueProvider.ToString().Equals(vp.Type))
                {
                    vp.Configuration.Get("_children");
                }

            }
        }

        /// <summary>
        /// Subscribes to events
        /// </summary>
        public void SubscribeToEvents()
        {
            this.EditorTextBox.TextChanged += new TextChangedEventHandler(EditorTextBox_TextChanged);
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
            // Detached so that clearing and filling the box below does not mark the widget
            // modified or the page dirty.
            UnSubscribeToEvents();

            // Validators are set up before the text is written, so the new DataContext is in place
            // when the text arrives.
            HandleValueProvidersandValidators();
            // Cleared first, so a null, empty or non-string context leaves the box empty rather
            // than showing the previous text. IsValueSet is not changed here.
            EditorTextBox.Text = string.Empty;
            string widgetData = context as string;
            if (!string.IsNullOrEmpty(widgetData))
            {
                this.EditorTextBox.Text = widgetData;
            }

            SubscribeToEvents();
        }

        /// <summary>
        /// Sets Widget's Current Value
        /// </summary>
        /// <param name="context">current value</param>
        public virtual void SetWidgetCurrentValue(object context)
        {
            UnSubscribeToEvents();
            // Reset before the type checks, so a context of any other type leaves the old text and
            // reports no value.
            this.IsValueSet = false;
            if (context is ContentDTO)
            {
                ContentDTO contentObject = context as ContentDTO;
                if (contentObject != null)
                {
                    // HTML markup is always reduced to text and entities decoded, whatever the
                    // content type; only non-empty content counts as a value.
                    this.EditorTextBox.Text = HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(contentObject.Content));
                    if (!string.IsNullOrEmpty(contentObject.Content))
                    {
                        this.IsValueSet = true;
                    }

                }
            }
            else if (context is UIItemDTO)
            {
                UIItemDTO guiItemObject = context as UIItemDTO;
                if(guiItemObject != null)
                {
                    this.EditorTextBox.Text = guiItemObject.Label;
                    this.IsValueSet = true;

                    // Content dto and dependant fields.
                    UIItemDTO nullValue = WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(this.AttributeIdentifier, this.EditorTab.GetEditorData().ProjectArea) as UIItemDTO;

                    if ((nullValue != null) &&
                        (!String.IsNullOrEmpty(nullValue.Label)) &&
                        (nullValue.Label == guiItemObject.Label))
                    {
                        this.IsValueSet = false;
                    }
                }
            }
            // Cleared after a load, so UpdateSaveDataInEditorTab sends nothing until the user
            // types or SetWidgetModifiedValue is called.
            this.IsModified = false;
            SubscribeToEvents();
        }

        /// <summary>
        /// Set Widget's modified value
        /// </summary>
        /// <param name="context">modified value</param>
        public void SetWidgetModifiedValue(object context)
        {
            UnSubscribeToEvents();
            // Follows the same decoding and null-value rules as SetWidgetCurrentValue; the only
            // difference is the dirty marking and modified flag at the end.
            this.IsValueSet = false;
            if (context is ContentDTO)
            {
                ContentDTO contentObject = context as ContentDTO;
                if(contentObject != null)
                {
                    this.EditorTextBox.Text = HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(contentObject.Content));
                    if (!string.IsNullOrEmpty(contentObject.Content))
                    {
                        this.IsValueSet = true;
                    }
                }
            }
            else if(context is UIItemDTO)
            {
                UIItemDTO guiItemObject = context as UIItemDTO;
                if (guiItemObject != null)
                {
                    this.EditorTextBox.Text = guiItemObject.Label;
                    this.IsValueSet = true;

                    // Content dto and dependant fields.
                    UIItemDTO nullValue = WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(this.AttributeIdentifier, this.EditorTab.GetEditorData().ProjectArea) as UIItemDTO;

                    if ((nullValue != null) &&
                        (!String.IsNullOrEmpty(nullValue.Label)) &&
                        (nullValue.Label == guiItemObject.Label))
                    {
                        this.IsValueSet = false;
                    }
                }
            }

            // set editor page dirty
            EditorTab.SetPageDirty(new System.EventArgs());
            // The page is marked dirty while the handler is still detached, so the text writes
            // above are not reported a second time.
            SubscribeToEvents();
            // Set last, so the next UpdateSaveDataInEditorTab call sends this value.
            IsModified = true;
        }

        /// <summary>
        /// Update the save data in editor tab
        /// </summary>
        public virtual void UpdateSaveDataInEditorTab()
        {
            if (IsModified)
            {
                // Returns what is typed, HTML-encoded to match the decoding on load, e.g. "a<b" is
                // saved as "a&lt;b". Empty text is sent as the empty string.
                string modifiedValue = this.EditorTextBox.Text;
                if (this.EditorTab != null)
                {
                    this.EditorTab.UpdateSaveAttributeData(this.AttributeIdentifier, 
                        string.IsNullOrEmpty(modifiedValue)?string.Empty: HttpUtility.HtmlEncode(modifiedValue));
                }
                // Cleared even when there is no tab, so text entered before that point is not sent
                // by a later call either.
                IsModified = false;
            }
        }
    }
}
