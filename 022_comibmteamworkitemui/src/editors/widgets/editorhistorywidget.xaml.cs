/*
 * Shows a work item's change history as an HTML page inside an embedded web browser in the work
 * item editor. When the editor hands the widget a data context, the old page is cleared and an
 * operation runner fetches the work item with its changes, copying each change into an
 * EditorChangeItemDataFields entry. A completion callback turns that list into one HTML document
 * with its own style sheet and stores it in HtmlContent, raising a property change for the browser
 * control, whose DataContext is this widget. Link clicks in the page are caught by a navigation
 * handler and passed to the editor's hyperlink handling instead of loading in the browser.
 * SetWidgetCurrentValue is where that handler gets attached.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using com.ibm.team.foundation.ui;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.usercontrols;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.common.model;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.foundation.ui.operationrunner;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Interop;
using com.ibm.team.workitem.ui.editors.widgets;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.core.operationrunner;
using System.Diagnostics;
using System.Windows.Forms;

namespace com.ibm.team.workitem.ui.editors.widgets {
    /// <summary>
    /// Interaction logic for EditorHistoryWidget.xaml
    /// </summary>
    public partial class EditorHistoryWidget : System.Windows.Controls.UserControl, INotifyPropertyChanged, IWorkItemEditorWidget {

        /// <summary>
        /// Backing field for HtmlContent; null until a history page is built, and set back to null
        /// at the start of each reload.
        /// </summary>
        private String htmlContent;

        public String HtmlContent {
            get {
                // Null is reported as an empty string, so a missing or empty history gives readers
                // a blank page rather than null.
                return (this.htmlContent != null ? this.htmlContent : String.Empty);
            }
            set {
                 // The change notification lets the browser control, whose DataContext is this
                 // widget, pick up the new page.
                 this.htmlContent = value;
                 OnPropertyChanged("HtmlContent");
            }
        }


        #region Constructor

        public EditorHistoryWidget() {
            InitializeComponent();
            // The context menu and keyboard shortcuts are turned off and script errors are
            // suppressed, so the history page acts as a read-only view inside the editor.
            WidgetBrowserControl.webBrowser.IsWebBrowserContextMenuEnabled = false;           
           WidgetBrowserControl.webBrowser.ScriptErrorsSuppressed = true;
            WidgetBrowserControl.webBrowser.WebBrowserShortcutsEnabled = false;
            WidgetBrowserControl.webBrowser.ScrollBarsEnabled=true;
            
            // Pointing the browser control's DataContext at this widget is what lets HtmlContent
            // reach the page.
            this.WidgetBrowserControl.DataContext = this;
        }
        #endregion

        #region IWorkItemEditorWidget Interface Implementation
         /// <summary>
        /// Subscribes to the required events based on the widget behavior
        /// </summary>
        public void SubscribeToEvents() {
            // Routes every navigation, including clicks on links in the history page, through
            // webBrowser_Navigating.
            this.WidgetBrowserControl.webBrowser.Navigating += webBrowser_Navigating;
            
        }
        /// <summary>
        /// UnSubscribes all the events that are subscribed
        /// </summary>
        public void UnSubscribeToEvents() {
            // Removing a handler that was never added has no effect, so this can run before the
            // first subscription.
            this.WidgetBrowserControl.webBrowser.Navigating -= webBrowser_Navigating;           
        }

        

        public bool HasIconDisplay() {
            return false;
        }
        /// <summary>
        /// To implement the IWorkItemEditorWidget interface
        /// </summary>
        /// <param name="context"></param>
        public virtual void SetWidgetDataContext(object context) {
             try {
                // Clearing first blanks any history of a previously shown item while the new fetch
                // runs; the context argument is not read.
                HtmlContent = null;
                // The outcome of the retrieval arrives later in DisplayHistoryPresentation, whose
                // signature carries the result, a cancel flag and any error.
                RetrieveAndDisplayHistoryPresentation();

            } catch (Exception e) {
                // Any exception while starting the reload is shown with the generic open-work-item
                // error message.
                ExceptionHandler.HandleException(WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.ErrorOpenWorkItem, e);
            }
        }
        /// <summary>
        /// To implement the IWorkItemEditorWidget interface
        /// </summary>
        /// <param name="context"></param>
        public virtual void SetWidgetCurrentValue(object context) {
            // Removing before adding keeps exactly one Navigating handler attached even when this
            // is called repeatedly; adding alone would stack handlers and run link handling
            // several times per click.
            this.UnSubscribeToEvents();
            // Only marks the widget as populated; the history itself is loaded by
            // SetWidgetDataContext.
            this.IsValueSet = true;
            this.SubscribeToEvents();
        }
        /// <summary>
        /// To implement the IWorkItemEditorWidget interface
        /// </summary>
        /// <param name="context"></param>
        public void SetWidgetModifiedValue(object context) {
        }
        /// <summary>
        /// To implement the IWorkItemEditorWidget interface
        /// </summary>
        public virtual void UpdateSaveDataInEditorTab() {
        }
        

        #region IWorkItemEditorWidget Interface - Set of Properties common to all Widgets

              
        #region EditorTab

        /// <summary>
        /// This editorTab variable has the reference to the EditorTab
        /// </summary>
        public IWorkItemEditorTab EditorTab {
            get;
            set;
        }
        #endregion

        #region AttributeIdentifier

        /// <summary>
        /// This string provides the attribute identifier of the attribute 
        /// associated with this control
        /// </summary> 
        public string AttributeIdentifier {
            get;
            set;
        }
        #endregion
        #region WidgetIdentifier

        /// <summary>
        /// This string provides an identifier for this control
        /// </summary>
        public string WidgetIdentifier {
            get;
            set;
        }
        #endregion
        #region IsModified

        /// <summary>
        /// This property is used to check if this widget has been modified
        /// or not
        /// </summary>
        public bool IsModified {
            get;
            set;
        }

        #endregion
        #region IsValueSet

        /// <summary>
        /// This property is used to check if the value has been set onto
        /// widget or not
        /// </summary>
        public bool IsValueSet {
            get;
            set;
        }
        #endregion


        #region LabelContainer

        /// <summary>
        /// This property provides access to the label container for this Widget
        /// to allow coordination between the label and the widget for coordinated 
        /// layout such as the RequiredIf not widget is satisified, the label can also
        /// be highlighted to show that it is currently in error.
        /// </summary>
        public TextBlock LabelContainer {
            get;
            set;
        }

        #endregion
        #region ControlAttribute

        /// <summary>
        /// This property provides access to the attribute control for this Widget
        /// </summary>
        public DetailsAttribute ControlAttribute {
            get;
            set;
        }

        #endregion

        #region IsLabelOrientationHorizontal

        /// <summary>
        /// The left hand side labels take one row in general case. When set to true, the widget can get full size
        /// with the label
        /// </summary>
        public virtual bool IsLabelOrientationHorizontal() {
            return false;
        }

        #endregion
        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The explicit interface member forwards to the public event, so subscribers through
        /// INotifyPropertyChanged and through the class share one invocation list.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged {
            add {
                this.PropertyChanged += value;
            }
            remove {
                this.PropertyChanged -= value;
            }
        }

        protected void OnPropertyChanged(string propertyName) {
            // With no subscribers the event is null, so the check avoids a NullReferenceException
            // when HtmlContent is set before any binding exists.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion




        #endregion
        /// <summary>
        /// Appends two style blocks to buf: the first sets a Tahoma 8pt base style, bordered change
        /// tables and backgrounds for deleted and inserted text; the second comes later and so wins
        /// where both style links. Colors go through MarkupUtil.toCSS and font sizes derive from
        /// the default FontData.
        /// </summary>
        private static void generateCSS(StringBuilder buf) {
            System.Drawing.Color fontColor = System.Drawing.Color.RoyalBlue;
            System.Drawing.Color lineTopColor = System.Drawing.Color.LightGray;
            System.Drawing.Color lineBottomColor = System.Drawing.Color.LightBlue;
            // Font name and height come from the default font, so the title sizes below follow the
            // user's font settings.
            FontData fontData = FontData.GetDefaultFont();

            // body overflow auto lets a long history scroll inside the browser, together with
            // ScrollBarsEnabled set in the constructor.
            buf.Append("<style type=\"text/css\">body { overflow: auto; }\n");
            buf.Append(
                ".{  font-family: Tahoma; font-size: 8pt; }"
                + " div.item { margin: 0px; padding-top: 2px; padding-bottom: 2px;  font-family: Tahoma; font-size: 8pt; font-weight: normal; }"
                + " div.teaser {  font-family: Tahoma; font-size: 8pt; font-weight: normal; }"
                + " table {  font-family: Tahoma; font-size: 8pt; font-weight: normal; border-collapse: collapse; }"
                + "td { padding-left: 10px; padding-right: 10px; }"
                + "th { padding-left: 10px; padding-right: 10px; text-align: left; }"
                + "table.changes { border: 1px solid rgb(200,200,200); font-family: Tahoma; font-size: 8pt; font-weight: normal; border-collapse: collapse; margin-top: 3px;}"
                + "table.changes td { border: 1px solid rgb(200,200,200); vertical-align: top; padding: 3px; }"
                + "table.changes th { border: 1px solid rgb(200,200,200); padding: 3px; text-align: left; }"
                + "a:link { text-decoration: none; }"
                + " a:visited { color:#0000FF; text-decoration: none; }"
                + " a:hover { text-decoration: underline; }"
                + " del {\n");
            // Deleted text gets a light red background and inserted text a light green one, so
            // inline diffs in HTML change content stand out.
            buf.Append("background-color: rgb(255,229,229);\n");
            buf.Append("}\n");
            buf.Append("ins {\n");
            buf.Append("background-color: rgb(229,242,229);\n");
            buf.Append("}\n");
            buf.Append("</style>");

            buf.Append("<style type=\"text/css\">\n");
            // Coming after the first block, these rules replace its link colors with gray under
            // the CSS cascade.
            buf.Append("a { color: gray; text-decoration: none; }\n");
            buf.Append("a:hover { text-decoration: underline; }\n");
            buf.Append("a:link { color: gray; text-decoration: none; }\n");
            buf.Append("a:visited { color: gray; text-decoration: none; }\n");
            buf.Append(
                "a:visited:hover { color: gray; text-decoration: underline; }\n");
            // Links inside showAll boxes keep the royal blue font color, because the div.showAll
            // selector is more specific than a plain a selector.
            buf.Append(
                "div.showAll a { color: " + MarkupUtil.toCSS(fontColor) + "; }");
            buf.Append("div.showAll a:hover { text-decoration: underline; }\n");
            buf.Append(
                "div.showAll a:link { color: " + MarkupUtil.toCSS(fontColor) + "; text-decoration: none; }\n");
            buf.Append(
                "div.showAll a:visited { color: " + MarkupUtil.toCSS(fontColor) + "; text-decoration: none; }\n");
            buf.Append(
                "div.showAll a:visited:hover { color: " + MarkupUtil.toCSS(fontColor) + "; text-decoration: underline; }\n");
            buf.Append("table { border-color: rgb(200,200,200); }\n");
            buf.Append("td { border-color: rgb(200,200,200); } \n");
            buf.Append("th { border-color: rgb(200,200,200); } \n");
            buf.Append("tr { border-color: rgb(200,200,200); } \n");
            buf.Append("table.timelineBox { padding: 0; margin: 0; }\n");
            buf.Append("td.timelineBox { padding: 0; margin: 0; } \n");
            buf.Append("th.timelineBox { padding: 0; margin: 0; } \n");
            buf.Append("tr.timelineBox { padding: 0; margin: 0; } \n");
            buf.Append("div.timelineBox { color: " + MarkupUtil.toCSS(fontColor) + "; padding-left: 5px; padding-top: 2px; padding-bottom: 3px; ");
            // Timeline box titles use the default font three units larger and bold; with a default
            // height of 8 the title is built from height 11.
            buf.Append(MarkupUtil.getFont(fontData.FontName, fontData.Height + 3, FontStyles.Normal, FontWeights.Bold))
               .Append(" } \n");
            buf.Append("div.timelineBoxSubTitle { color: " + MarkupUtil.toCSS(fontColor) + "; padding-top: 2px; padding-bottom: 3px; ");
            buf.Append(MarkupUtil.getFont(fontData.FontName, fontData.Height, FontStyles.Normal, FontWeights.Normal))
               .Append(" } \n");
            buf.Append(
                "div.timelineBoxSeparator1 { margin-left: 5px; width: 100%; height: 1px; background-color: " + MarkupUtil.toCSS(lineTopColor) + "; }\n");
            buf.Append(
                "div.timelineBoxSeparator2 { margin-left: 5px; width: 100%; height: 1px; background-color: " + MarkupUtil.toCSS(lineBottomColor) + "; }\n");
            buf.Append("table.item { width: 98%; }\n");
            buf.Append(
                "div.header { padding-top: 2px; padding-bottom: 2px; } ");
            buf.Append(
                "div.showAll { padding-top: 2px; padding-bottom: 2px; ");
            buf.Append(MarkupUtil.getFont(fontData.FontName, fontData.Height));
            buf.Append(
                " font-weight:bold;  }\n");
            buf.Append("div.content { margin-left: 10px; padding: 10px; }\n");
            buf.Append("span.date { color: gray; }\n");
            buf.Append("div.filteredVsTotalBox { text-align: right; color: " + MarkupUtil.toCSS(fontColor) + "; padding: 0; margin: 0; ");
            buf.Append(MarkupUtil.getFont(fontData.FontName, fontData.Height));
            buf.Append(" }\n");
            // del and ins repeat the first block's colors, so the diff highlighting is the same
            // whichever block is read last.
            buf.Append("del {\n");
            buf.Append("  background-color: rgb(255,229,229);\n");
            buf.Append("}\n");
            buf.Append("ins {\n");
            buf.Append("  background-color: rgb(229,242,229);\n");
            buf.Append("}\n");
            buf.Append("input.commentButton { color:#050; font-family: Tahoma; font-size: 8pt; background-color: #fed; text-align: center;}");
            buf.Append("</style>\n");
        }

        /// <summary>
        /// Cancels every navigation except the one to the page whose path is "blank" and passes the
        /// target to EditorWidgetsUtil, so clicking a link opens it through the editor while the
        /// history page stays loaded.
        /// </summary>
        private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e) {
            // Loading HTML into a WinForms WebBrowser goes through about:blank, whose
            // Uri.AbsolutePath is "blank", so that navigation has to pass or the page would never
            // appear.
            if (e.Url != null && !e.Url.AbsolutePath.Equals("blank"))
            {
                EditorWidgetsUtil.OnHyperLinkClickOnFlowDocument(WidgetBrowserControl, e.Url);
                // Without canceling, the browser would replace the history page with the linked
                // target.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Builds one full HTML document: a head with the generated style sheet, then for each
        /// change an h5 header with author and date, its content, and separating rules. A null or
        /// empty list yields null, which HtmlContent turns into an empty string.
        /// </summary>
        private static String GetHtmlStringforDataList(List<EditorChangeItemDataFields> dataList) {
            if (dataList == null) {
                return null;
            }

            if (dataList.Count > 0) {
                StringBuilder buf = new StringBuilder();
                buf.Append("<html>\n<head>\n");
                buf.Append(
                    "<meta http-equiv=\"content-type\" content=\"text/html; charset=UTF-8\">\n");
                generateCSS(buf);

                buf.Append("</head>");
                buf.Append("<BODY>");
                buf.Append("<hr/>");
                // Reverses the caller's list in place, so the list held by
                // DisplayHistoryPresentation is reordered too; changes A, B, C are shown as C, B,
                // A.
                dataList.Reverse();
                buf.Append("<font size=\"2\">");
                string changeHeader;
                string builder;

                foreach (EditorChangeItemDataFields field in dataList) {
                    buf.Append("<h5>");
                    // User name and date label are HTML-encoded before going into the resource
                    // format string, so characters such as < in a name show as text.
                    changeHeader = string.Format(WorkItemUIResources.Editor_History_ChangeHeader, System.Net.WebUtility.HtmlEncode(field.ModifiedUser.Name), System.Net.WebUtility.HtmlEncode(DateLabelProvider.GetDateLabel(field.ModifiedDate)));
                    buf.Append(changeHeader);
                    buf.Append("</h5>");

                    // Content flagged as HTML is inserted as markup so its del and ins tags get
                    // the diff colors; plain content is encoded so it displays literally.
                    builder = field.IsHTML == true ? field.Content : System.Net.WebUtility.HtmlEncode(field.Content);
                    buf.Append(builder);
                    buf.Append("<br/>");
                    buf.Append("<hr/>");
                    buf.Append("<br/>");
                }
                buf.Append("</font>");
                buf.Append("</body>");
                buf.Append("</html>");
                return buf.ToString();
            }
            return null;
        }

        /// <summary>
        /// ControlAttribute must be set before this runs, since its Label and WidgetType are read
        /// here. IsBlocking false tells the runner not to block the caller; WidgetType is passed as
        /// the string input, RetrieveHistoryPresentation does the work and
        /// DisplayHistoryPresentation receives its result.
        /// </summary>
        private void RetrieveAndDisplayHistoryPresentation() {
            IProgressViewer viewer = new VsStatusbarProgressViewer(this, string.Format(WorkItemUIResources.Editor_GenericFetchMessage, this.ControlAttribute.Label));
            OperationRunner<string, List<EditorChangeItemDataFields>> helper = new OperationRunner<string, List<EditorChangeItemDataFields>>(viewer);
            helper.IsBlocking = false;

            helper.Run(RetrieveHistoryPresentation, this.ControlAttribute.WidgetType, DisplayHistoryPresentation);
        }

        private List<EditorChangeItemDataFields> RetrieveHistoryPresentation(string changeId, IProgressMonitor monitor) {
            // Declares five units of work; the fetch gets two units through a sub-monitor, and
            // Worked(2) reports two more after it.
            monitor = com.ibm.team.foundation.core.operationrunner.ProgressMonitorUtil.BeginWork(monitor, string.Format(WorkItemUIResources.Editor_GenericFetchMessage, this.ControlAttribute.Label), 5);
            try {
                // EditorTab must be set, as its editor data supplies the item id, repository and
                // new-item flag.
                OpenWorkItemEditorData designModel = this.EditorTab.GetEditorData();

                WorkItemClient workItemClient = WorkItemClient.DefaultInstance;
                List<EditorChangeItemDataFields> returnedChangesList = new List<EditorChangeItemDataFields>();

                // A new, unsaved work item has no stored history, so nothing is fetched and the
                // cleared page stays empty.
                if (designModel.IsNewFlagOn) {
                    return null;
                }
                // Only Changes is read from the returned work item.
                WorkItemDTO workItem = WorkItemClient.DefaultInstance.GetWorkItem(designModel.ItemId, designModel.Repository, false, false, false, true, new com.ibm.team.foundation.core.operationrunner.SubProgressMonitor(monitor, 2));
                monitor.Worked(2);           
                                
                if(workItem != null && workItem.Changes != null && workItem.Changes.Length > 0) {
                    ChangeDTO[] changes = workItem.Changes;
                    foreach (ChangeDTO changeDto in changes) {
                        EditorChangeItemDataFields field = new EditorChangeItemDataFields() {
                                                                                        Content = changeDto.Content,
                                                                                        ModifiedDate = changeDto.ModifiedDate,
                                                                                        ModifiedUser = changeDto.ModifiedBy,
                                                                                        IsHTML = changeDto.IsHTML,
                                                                                        Links = null
                                                                                    };
                        // Inline links are copied into a fresh list per change; a change without
                        // links keeps Links null.
                        if(changeDto.Links != null && changes.Length > 0){
                            field.Links= new List<InlineLinkDTO>();
                            foreach(InlineLinkDTO link in changeDto.Links) {
                                field.Links.Add(link);
                            }
                        }

                        // An entry already in the list, as judged by EditorChangeItemDataFields
                        // equality, is not added again, so the first occurrence keeps its
                        // position.
                        if(!returnedChangesList.Contains(field)){
                            returnedChangesList.Add(field);
                        }
                    }
                    return returnedChangesList;
                }

                // A null work item or an empty change list returns null, which makes the display
                // step leave the page empty.
                return null;
            } finally {
                // Done runs on every path, including the early return for new items and exceptions
                // from the fetch, so the progress viewer is finished.
                com.ibm.team.foundation.core.operationrunner.ProgressMonitorUtil.Done(monitor);
            }
        }

        /// <summary>
        /// Completion callback of the operation runner: a canceled fetch changes nothing, an error
        /// is traced without stopping the rest, and a non-null list is rendered into HtmlContent.
        /// </summary>
        private void DisplayHistoryPresentation(string attrId, List<EditorChangeItemDataFields> returnVal, bool isCanceled, Exception error) {
            if (isCanceled) {
                return;
            }
            // If the result is also null after an error, the check below leaves the cleared page
            // as it is.
            if (error != null) {
                RTCTrace.Msg(TraceLevel.Error, error.Message);
            }
            try {
                if (returnVal != null) {
                        String builder = GetHtmlStringforDataList(returnVal);
                        // Setting the property raises PropertyChanged, which is how the new page
                        // reaches the browser control; an empty list gives null here and so a
                        // blank page.
                        this.HtmlContent = builder;
                }

            } catch (Exception e) {
                // Failures while building the HTML are traced as warnings instead of being shown
                // to the user.
                RTCTrace.Msg(TraceLevel.Warning, "EditorHistoryWidget::DisplayHistoryPresentation: errors "+ e);
            }
        }
    }
}
