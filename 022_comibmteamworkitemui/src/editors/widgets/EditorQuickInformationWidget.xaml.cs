/*
 * Shows a read-only summary panel in the work item editor, built as a WPF FlowDocument inside
 * QuickInfoViewer. SetWidgetCurrentValue starts a non-blocking OperationRunner job. Its background
 * step loads QuickInformationDTO entries from the server once per widget instance and keeps them
 * in quickInformationDTOs. Its completion callback builds a single paragraph, letting
 * GetquickInfoPara append a section per DTO from the editor tab's links, subscribers, attachments
 * or approvals. Each section has an icon heading hyperlink whose TargetName lets
 * OnPrefixHyperlinkClick focus the matching editor tab, up to four item links, an ellipsis link
 * and FlowDocumentScrollViewer tooltips. The page size tracks the viewer's size, minus 30 wide and
 * 10 high.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.ui.richhover;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.wrappers;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    public partial class EditorQuickInformationWidget : UserControl, IWorkItemEditorWidget
    {
        /// <summary>
        /// Format for a subscriber link: {0} is the repository URI and {1} is the user's item id.
        /// "web#action=…" follows {0} directly, so no separator is added between them.
        /// </summary>
        private static readonly string USER_EDITOR_OPEN_URI = "{0}web#action=com.ibm.team.repository.editUser&itemId={1}";

        /// <summary>
        /// Filled by GetFetchQuickInfoPresentation and read by SetFetchQuickInfoPresentation when
        /// it renders. It is cleared before each refill, so server results never pile up across
        /// fetches.
        /// </summary>
        private List<QuickInformationDTO> quickInformationDTOs;
        /// <summary>
        /// Set once the server has been asked, even if it returned nothing. Later fetches skip the
        /// server and re-render from the cached quickInformationDTOs with fresh editor data.
        /// </summary>
        private bool isPresentationfetched;

        public EditorQuickInformationWidget()
        {
            // InitializeComponent must run first because it creates QuickInfoViewer, which every
            // render path uses.
            InitializeComponent();
            quickInformationDTOs = new List<QuickInformationDTO>();
            this.Background = EditorWidgetDictionaryUtil.GetStandardBackground();
        }

        #region IWorkItemEditorWidget Members

        /// <summary>
        /// Supplies the editor data (links, subscribers, approvals, repository) read during
        /// rendering, and handles tab focusing on heading clicks. It must be set before
        /// SetWidgetCurrentValue is called.
        /// </summary>
        public IWorkItemEditorTab EditorTab { get; set; }

        public string AttributeIdentifier { get; set; }

        public string WidgetIdentifier { get; set; }

        public bool IsModified { get; set; }

        public bool IsValueSet { get; set; }

        public TextBlock LabelContainer { get; set; }

        /// <summary>
        /// Label is used in the status-bar progress text. WidgetType is what the runner passes to
        /// the background step as changeId.
        /// </summary>
        public DetailsAttribute ControlAttribute { get; set; }

        /// <summary>
        /// Always false here; virtual so a subclass can choose another label orientation.
        /// </summary>
        public virtual bool IsLabelOrientationHorizontal()
        {
            return false;
        }

        public bool HasIconDisplay()
        {
            return false;
        }


        /// <summary>
        /// Only records that a value was given; the context object is not stored. The panel's data
        /// comes from EditorTab during the fetch.
        /// </summary>
        public virtual void SetWidgetDataContext(object context)
        {
            this.IsValueSet = true;
        }
        
        /// <summary>
        /// Runs on every current-value update. Only the first successful call reaches the server;
        /// later calls rebuild the document from cached DTOs and the current editor data.
        /// </summary>
        public virtual void SetWidgetCurrentValue(object context)
        {
            FetchQuickInfoPresentation();
        }

        /// <summary>
        /// Does nothing; the panel changes only through SetWidgetCurrentValue.
        /// </summary>
        public void SetWidgetModifiedValue(object context)
        {

        }

        /// <summary>
        /// Nothing to save, because the panel never edits work item data.
        /// </summary>
        public virtual void UpdateSaveDataInEditorTab()
        {

        }

        #endregion

        private void FetchQuickInfoPresentation()
        {
            // Progress shows in the status bar, with the attribute label inserted into the generic
            // fetch message.
            IProgressViewer progressViewer = new VsStatusbarProgressViewer(this, String.Format(WorkItemUIResources.Editor_GenericFetchMessage, ControlAttribute.Label));
            OperationRunner<String, bool> runner = new OperationRunner<String, bool>(progressViewer);
            runner.IsBlocking = false;
            // Run hands ControlAttribute.WidgetType to GetFetchQuickInfoPresentation as changeId.
            // It then passes that same input, the bool result, a cancel flag and any error to
            // SetFetchQuickInfoPresentation. IsBlocking is set to false before this call so it
            // applies to this run.
            runner.Run(this.GetFetchQuickInfoPresentation, ControlAttribute.WidgetType, this.SetFetchQuickInfoPresentation);
        }

        /// <summary>
        /// Background step of the runner. Returns false only for a new, unsaved work item, which
        /// renders as "no information". Returns true otherwise, either after loading DTOs or
        /// because they were loaded earlier. Exceptions from the server call leave this method
        /// after the finally block closes the monitor.
        /// </summary>
        private bool GetFetchQuickInfoPresentation(String changeId, IProgressMonitor monitor)
        {
            // Five units of work are declared. Two go to the server call's sub-monitor and two
            // more are reported after it. The finally block closes the monitor on every exit path.
            monitor = ProgressMonitorUtil.BeginWork(monitor, String.Format(WorkItemUIResources.Editor_GenericFetchMessage, ControlAttribute.Label), 5);
            try
            {
                OpenWorkItemEditorData data = EditorTab.GetEditorData();
                com.ibm.team.workitem.client.IWorkItemClient workItemClient = com.ibm.team.workitem.client.internalimpl.WorkItemClient.DefaultInstance;
                // A new work item has no saved data to summarize, so the server is not asked. The
                // false result makes the callback show the no-information text.
                if (data.IsNewFlagOn)
                {
                    return false;
                }

                if (isPresentationfetched == false)
                {
                    // The project area comes from the editor data and the presentation key is the
                    // widget type passed in as changeId. Two of the five progress units go to this
                    // call.
                    QuickInformationDTO[] quickInformationDto = WorkItemEditorPresentation.DefaultInstance.RetrieveQuickInfoPresentationDetailsFromServer(data.ProjectArea, changeId, false, new SubProgressMonitor(monitor, 2));
                    // The flag is set before the list is refilled. A null or empty server answer
                    // still counts as fetched, and later renders then show an empty paragraph
                    // rather than the no-information text.
                    this.isPresentationfetched = true;
                    monitor.Worked(2);
                    quickInformationDTOs.Clear();
                    if (quickInformationDto != null && quickInformationDto.Length > 0)
                        quickInformationDTOs.AddRange(quickInformationDto);
                    return true;

                }
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
            // Reached when the DTOs were fetched before, so the callback re-renders from the
            // cached list.
            return true;
        }

        /// <summary>
        /// UI-side completion of the fetch. Cancel and error both replace the document with a
        /// no-information notice. A false result gives the same notice with the normal styling. A
        /// true result renders every cached DTO into one paragraph.
        /// </summary>
        private void SetFetchQuickInfoPresentation(String attrId, bool returnVal, bool isCanceled, Exception error)
        {
            if (isCanceled || error != null)
            {
                FlowDocument noFlowDocument = new FlowDocument();
                noFlowDocument.FontSize = 12;
                noFlowDocument.IsOptimalParagraphEnabled = true;
                // The page is sized to the viewer minus 30 wide and 10 high, only when the viewer
                // is larger than that. For example, ActualWidth 300 gives PageWidth 270, while
                // ActualWidth 20 leaves the FlowDocument default.
                if (QuickInfoViewer.ActualWidth > 30)
                    noFlowDocument.PageWidth = QuickInfoViewer.ActualWidth - 30;

                if (QuickInfoViewer.ActualHeight > 10)
                    noFlowDocument.PageHeight = QuickInfoViewer.ActualHeight - 10;

                Paragraph infoParagraph = new Paragraph();
                infoParagraph.Inlines.Add(new Run(WorkItemUIResources.QuickInfo_NoInformation));
                infoParagraph.IsEnabled = false;
                noFlowDocument.Blocks.Add(infoParagraph);
                QuickInfoViewer.Document = noFlowDocument;
                // Only real errors are traced; a plain cancel just shows the notice.
                if (error != null)
                {
                    RTCTrace.Msg(TraceLevel.Error, error.Message);
                }
                return;
            }
            try
            {
                // Builds a fresh document each time, so a re-render never reuses inlines from an
                // earlier one.
                QuickInfoViewer.Margin = new System.Windows.Thickness(1); 
                FlowDocument flowDocument = new FlowDocument(); 
                flowDocument.FontSize = 12;
                flowDocument.TextAlignment = System.Windows.TextAlignment.Left;
                flowDocument.PagePadding = new Thickness(1, 5, 1, 5); 
                flowDocument.LineStackingStrategy = System.Windows.LineStackingStrategy.MaxHeight;
                flowDocument.IsOptimalParagraphEnabled = true;
                if (QuickInfoViewer.ActualWidth > 30)
                    flowDocument.PageWidth = QuickInfoViewer.ActualWidth - 30;
                if (QuickInfoViewer.ActualHeight > 10)
                    flowDocument.PageHeight = QuickInfoViewer.ActualHeight - 10;

                Paragraph quickInformationParagraph = new Paragraph();
                // All DTO sections go into this single paragraph; each section ends with its own
                // LineBreak.
                quickInformationParagraph.TextIndent = 1; 
                // False comes only from the new-work-item check in GetFetchQuickInfoPresentation.
                if (returnVal == false)
                {
                    quickInformationParagraph.Inlines.Add(new Run(WorkItemUIResources.QuickInfo_NoInformation));
                    quickInformationParagraph.IsEnabled = false;
                    flowDocument.Blocks.Add(quickInformationParagraph);
                    QuickInfoViewer.Document = flowDocument;
                }
                else
                {
                    quickInformationParagraph.Margin = new Thickness(1, 10, 1, 20);
                    quickInformationParagraph.Padding = new Thickness(1);
                    quickInformationParagraph.BorderThickness = new Thickness(0);
                    quickInformationParagraph.TextAlignment = System.Windows.TextAlignment.Left;
                    // Sections appear in the order the server returned the DTOs. DTOs with an
                    // unknown TargetPartId add nothing.
                    foreach (QuickInformationDTO quickInfoData in  quickInformationDTOs)
                    {
                        this.GetquickInfoPara(quickInfoData, quickInformationParagraph);
                    }

                    flowDocument.Blocks.Add(quickInformationParagraph);        
                    QuickInfoViewer.Document = flowDocument;
                    // Keeps the page size following the viewer after it is resized; see
                    // QuickInfoViewer_SizeChanged.
                    QuickInfoViewer.SizeChanged += new SizeChangedEventHandler(QuickInfoViewer_SizeChanged);
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "EditorQuickInformationWidget::FetchQuickInfoPresentation: errors " + e);
            }
        }

        /// <summary>
        /// Tooltip for the subscriber heading and its ellipsis: a bold title above a bulleted list
        /// of every subscriber's user name. It uses a fixed 200-unit page width. If building fails,
        /// an empty viewer is returned so the caller always gets a tooltip object.
        /// </summary>
        private FlowDocumentScrollViewer GetPrefixToolTipForSubscription(List<WorkItemContributorWrapper> subs, string titleStr)
        {
            try
            {
                Paragraph heading = new Paragraph();
                heading.FontWeight = FontWeights.Bold;
                heading.Inlines.Add(titleStr);
                heading.Padding = new Thickness(1);
                heading.BorderThickness = new Thickness(0);
                FlowDocument flowDocument = new FlowDocument(heading);
                flowDocument.FontSize = 12;
                flowDocument.FontFamily = new FontFamily("Verdana");
                flowDocument.PagePadding = new Thickness(1);
                flowDocument.TextAlignment = System.Windows.TextAlignment.Left;

                // A WPF List shows disc bullets by default, one ListItem per subscriber.
                System.Windows.Documents.List infoBlock = new System.Windows.Documents.List();
                infoBlock.Margin = new Thickness(1);
                infoBlock.TextAlignment = System.Windows.TextAlignment.Left;

                foreach (WorkItemContributorWrapper wrapper in subs){
                    Paragraph paragraph = new Paragraph();
                    paragraph.TextIndent = 1;
                    paragraph.Padding = new Thickness(1);
                    paragraph.BorderThickness = new Thickness(0);
                    paragraph.Inlines.Add(wrapper.UserName);
                    infoBlock.ListItems.Add(new ListItem(paragraph));
                }

                flowDocument.Blocks.Add(infoBlock);
                flowDocument.PageWidth = 200;
                flowDocument.IsOptimalParagraphEnabled = false;
                FlowDocumentScrollViewer toolTip = GetFlowDocumentForToolTip(); 
                toolTip.Document = flowDocument;

                return toolTip;
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, "EditorQuickInformationWidget::GetPrefixToolTipForSubscription: errors " + e);
            }

            return GetFlowDocumentForToolTip();
        }

        /// <summary>
        /// Tooltip for an approval line: a bold title, then one list line per approval state giving
        /// how many approvals are in that state. Approvals without a State are not counted. On
        /// failure, an empty viewer is returned.
        /// </summary>
        private FlowDocumentScrollViewer GetPrefixToolTipForApproval(EditorApprovalDataFields linkHeader, string prefixText)
        {
            try
            {
                Paragraph heading = new Paragraph();
                heading.FontWeight = FontWeights.Bold;
                heading.Inlines.Add(prefixText);
                heading.Padding = new Thickness(1);
                heading.BorderThickness = new Thickness(0);
                FlowDocument flowDocument = new FlowDocument(heading);
                flowDocument.FontSize = 12;
                flowDocument.FontFamily = new FontFamily("Verdana");
                flowDocument.PagePadding = new Thickness(1);

                System.Windows.Documents.List approvalsInfoBlock = new System.Windows.Documents.List();
            
                // Both maps are keyed by state id. approvalCount holds the tally and approvalLabel
                // the display label, taken from the first approval seen in that state.
                Dictionary<string, int> approvalCount = new Dictionary<string, int>();
                Dictionary<string, string> approvalLabel = new Dictionary<string, string>();
                
                if (linkHeader.Approvals != null && linkHeader.Approvals.Count > 0)
                {
                    foreach (ApprovalsData approvalsData in linkHeader.Approvals)
                    {
                        // A null StateId would make the dictionary throw. The catch below then
                        // turns that into an empty tooltip.
                        if(approvalsData.State!= null)
                        {
                            //check if approval state already exists and if yes increase the count by 1
                            if (approvalCount.ContainsKey(approvalsData.State.StateId))
                            {
                                approvalCount[approvalsData.State.StateId] = approvalCount[approvalsData.State.StateId] + 1;
                            }
                            else
                            {
                                approvalCount.Add(approvalsData.State.StateId, 1);
                                approvalLabel.Add(approvalsData.State.StateId, approvalsData.State.Label);
                            }
                        }
                    }
                }

                var approvalKeys = approvalCount.Keys;
                // For example, approvals in states A, A and B give the lines "2 A" and "1 B", each
                // count and label joined by a single space.
                foreach (var stateId in approvalKeys)
                {
                    Paragraph approvalParagraph =  new Paragraph();
                    int count = approvalCount[stateId];
                    approvalParagraph.Inlines.Add(new Run(count.ToString()));
                    approvalParagraph.Inlines.Add(WorkItemUIResources.Single_Space);
                    approvalParagraph.Inlines.Add(approvalLabel[stateId]);                
                    approvalsInfoBlock.ListItems.Add(new ListItem(approvalParagraph));
                } 

                flowDocument.Blocks.Add(approvalsInfoBlock);
                flowDocument.PageWidth = 200;
                flowDocument.IsOptimalParagraphEnabled = false;
                FlowDocumentScrollViewer toolTip = GetFlowDocumentForToolTip(); 
                toolTip.Document = flowDocument;

                return toolTip;
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, "EditorQuickInformationWidget::GetPrefixToolTipForApproval: errors " + e);
            }

            return GetFlowDocumentForToolTip();
        }

        /// <summary>
        /// Tooltip listing the comment of every link in a header, under a bold title formatted from
        /// the section title and the link count. Callers check LinkDataList for null first; a null
        /// list would end in the catch and return an empty viewer.
        /// </summary>
        private FlowDocumentScrollViewer GetPrefixTooltipForLinkdata(EditorLinksDataFields linkData, string inputTitle)
        {
            try
            {
                Paragraph heading = new Paragraph();
                heading.FontWeight = FontWeights.Bold;
                Run titleText = new Run(String.Format(WorkItemUIResources.QuickInfo_ToolTip_FORMAT, inputTitle, linkData.LinkDataList.Count));
                heading.Inlines.Add(titleText);
                heading.Padding = new Thickness(1);
                heading.BorderThickness = new Thickness(0);
                FlowDocument flowDocument = new FlowDocument(heading);
                flowDocument.FontSize = 12;
                flowDocument.FontFamily = new FontFamily("Verdana");
                flowDocument.PagePadding = new Thickness(1);

                System.Windows.Documents.List linkInfoBlock = new System.Windows.Documents.List();
                linkInfoBlock.Margin = new Thickness(1);
                linkInfoBlock.TextAlignment = System.Windows.TextAlignment.Left;

                foreach (LinkData data in linkData.LinkDataList)
                {
                    Paragraph paragraph = new Paragraph();
                    paragraph.TextIndent = 1;
                    paragraph.Padding = new Thickness(1);
                    paragraph.BorderThickness = new Thickness(0);
                    paragraph.Inlines.Add(data.Comment);
                    linkInfoBlock.ListItems.Add(new ListItem(paragraph));
                }

                flowDocument.Blocks.Add(linkInfoBlock);
                // NaN is the FlowDocument default and lets the page width follow the content,
                // unlike the fixed 200 used by the other tooltips.
                flowDocument.PageWidth = Double.NaN;
                flowDocument.IsOptimalParagraphEnabled = false;
                FlowDocumentScrollViewer toolTip = GetFlowDocumentForToolTip(); 
                toolTip.Document = flowDocument;

                return toolTip;
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, "EditorQuickInformationWidget::GetPrefixTooltipForLinkdata: errors " + e);
            }

            return GetFlowDocumentForToolTip();
        }

        /// <summary>
        /// Used by item links. Their Tag holds a LinkData or WorkItemContributorWrapper, and
        /// EditorWidgetsUtil gets the clicked link as sender to act on it.
        /// </summary>
        private void OnClickOfSuffixLinks(object sender, RoutedEventArgs e)
        {
            EditorWidgetsUtil.OnHyperLinkClickOnFlowDocument(sender, e);
        }

        /// <summary>
        /// Click handler for heading links and approval lines. Their TargetName holds the DTO's
        /// TargetPartId, which is passed to the editor tab as a presentation id to switch tabs.
        /// </summary>
        private void OnPrefixHyperlinkClick(object sender, RoutedEventArgs e)
        {
            Hyperlink onHyperLinkClicked = e.OriginalSource as Hyperlink;
            if (onHyperLinkClicked == null)
            {
                return;
            }
            String presentationId = onHyperLinkClicked.TargetName;
            // A link without a TargetName does nothing when clicked.
            if (String.IsNullOrEmpty(presentationId))
            {
                return;
            }
            
            EditorTab.FocusOnTabWithPresentation(presentationId);
        }


        /// <summary>
        /// Appends one section to the shared paragraph, chosen by the DTO's TargetPartId. Every
        /// item list here follows the same rule: a comma after each item but the last, and at most
        /// four items, followed by an ellipsis link when there are more.
        /// </summary>
        private void GetquickInfoPara(QuickInformationDTO quickInformationDto, Paragraph paragraph)
        {            
            switch(quickInformationDto.TargetPartId) 
            {
                case "com.ibm.team.workitem.presentation.links":
                    {
                        // Editor data is read again on each render, so re-renders reflect links
                        // changed since the first fetch.
                        List<EditorLinksDataFields> linksHeaderList = EditorTab.GetEditorData().GetWorkItemLinkDataList();
                        if (linksHeaderList == null)
                        {
                            break;
                        }
                        // A header matches when its Id equals the DTO's link type and its source
                        // or target direction matches IsSourceLink. If nothing matches, the
                        // section, including its LineBreak, is left out.
                        if(linksHeaderList.Exists(mydata => (mydata.Id == quickInformationDto.LinkTypeId) && (mydata.IsSource == quickInformationDto.IsSourceLink))){
                            EditorLinksDataFields linkHeader = linksHeaderList.Find(mydata => (mydata.Id == quickInformationDto.LinkTypeId) && (mydata.IsSource == quickInformationDto.IsSourceLink));
                            if (linkHeader == null || linkHeader.LinkDataList == null )
                            {
                                break;
                            }
                        
                            if (linkHeader.ItemType != null)
                            {
                                // Change sets and build results get numbered links "#1", "#2" and
                                // so on, because their comments are not used as link text here.
                                if(linkHeader.ItemType.Equals("ChangeSet") || linkHeader.ItemType.Equals("BuildResult"))
                                {
                                    Hyperlink linkHeading = GetHyperlinkedPrefixTitle(quickInformationDto.Title, linkHeader.IconUrl, linkHeader.LinkDataList.Count, quickInformationDto.TargetPartId);		
                                    linkHeading.ToolTip = GetPrefixTooltipForLinkdata(linkHeader, quickInformationDto.Title);
                                    paragraph.Inlines.Add(linkHeading);    

                                    // numberCount is increased inside the Run text, so it is
                                    // already one ahead after each link. With 6 links: #1 gives 2
                                    // (comma), #2 gives 3, #3 gives 4, #4 gives 5 (comma, then
                                    // ellipsis, loop ends). The result is "#1, #2, #3, #4, ...".
                                    // With exactly 4 links no ellipsis is added, because Count > 4
                                    // fails.
                                    int numberCount = 1;  
                                    foreach (LinkData linkData in linkHeader.LinkDataList)
                                    {                                 
                                        Hyperlink itemLink = new Hyperlink(new Run("#" + numberCount++));
                                        // new Uri throws on a null or malformed Weburi. The catch
                                        // in SetFetchQuickInfoPresentation then ends the whole
                                        // render.
                                        itemLink.NavigateUri = new Uri(linkData.Weburi);
                                        itemLink.Click += new RoutedEventHandler(OnClickOfSuffixLinks);
                                        itemLink.Tag = linkData;
                                        // An empty but non-null ToolTip is needed for WPF to raise
                                        // ToolTipOpening. The handler then shows a rich hover
                                        // instead of this empty tooltip.
                                        itemLink.ToolTip  = string.Empty;
                                        itemLink.ToolTipOpening += new ToolTipEventHandler(OnToolTipOpeningofSuffixLinks);
                                        itemLink.TextDecorations = new System.Windows.TextDecorationCollection();
                                        paragraph.Inlines.Add(WorkItemUIResources.Single_Space); 
                                        paragraph.Inlines.Add(itemLink); 
                                        if (linkHeader.LinkDataList.Count > 1 && numberCount <= linkHeader.LinkDataList.Count)
                                        {
                                            paragraph.Inlines.Add(WorkItemUIResources.COMMA);
                                        }

                                        if (numberCount == 5 && linkHeader.LinkDataList.Count > 4)
                                        {
                                            Hyperlink moreLink = new Hyperlink(new Run("..."));
                                            moreLink.NavigateUri = linkHeading.NavigateUri;
                                            moreLink.Click += new RoutedEventHandler(OnPrefixHyperlinkClick);
                                            moreLink.ToolTip = GetPrefixTooltipForLinkdata(linkHeader, quickInformationDto.Title);
                                            moreLink.TextDecorations = new System.Windows.TextDecorationCollection();
                                            paragraph.Inlines.Add(WorkItemUIResources.Single_Space);
                                            paragraph.Inlines.Add(moreLink);
                                            paragraph.Inlines.Add(WorkItemUIResources.Single_Space);
                                            break;
                                        }
                                        paragraph.Inlines.Add(WorkItemUIResources.Single_Space);                                                         
                                    }
                                }
                                else if (linkHeader.ItemType.Equals("WorkItem"))
                                {  
                                    int numberCount = 1;  
                                    Hyperlink linkHeading = GetHyperlinkedPrefixTitle(quickInformationDto.Title, linkHeader.IconUrl, linkHeader.LinkDataList.Count, quickInformationDto.TargetPartId);		
                                    linkHeading.ToolTip = GetPrefixTooltipForLinkdata(linkHeader, quickInformationDto.Title);
                                    paragraph.Inlines.Add(linkHeading);    
                                    
                                    foreach (LinkData linkData in linkHeader.LinkDataList)
                                    {                                 
                                        Hyperlink itemLink = new Hyperlink(new Run(GetCommentForData(linkData, linkHeader.Id)));
                                        itemLink.NavigateUri = new Uri(linkData.Weburi);
                                        itemLink.Click += new RoutedEventHandler(OnClickOfSuffixLinks);
                                        itemLink.Tag = linkData;
                                        itemLink.ToolTip = string.Empty;
                                        itemLink.ToolTipOpening += new ToolTipEventHandler(OnToolTipOpeningofSuffixLinks);
                                        itemLink.TextDecorations = new System.Windows.TextDecorationCollection();
                                        paragraph.Inlines.Add(itemLink); 
                                        numberCount++;
                                        if (linkHeader.LinkDataList.Count > 1 && numberCount <= linkHeader.LinkDataList.Count)
                                        {
                                            paragraph.Inlines.Add(WorkItemUIResources.COMMA);
                                        }

                                        if (numberCount == 5 && linkHeader.LinkDataList.Count > 4)
                                        {
                                            Hyperlink moreLink = new Hyperlink(new Run("..."));
                                            moreLink.NavigateUri = linkHeading.NavigateUri;
                                            moreLink.Click += new RoutedEventHandler(OnPrefixHyperlinkClick);
                                            moreLink.ToolTip = GetPrefixTooltipForLinkdata(linkHeader, quickInformationDto.Title);
                                            moreLink.TextDecorations = new System.Windows.TextDecorationCollection();
                                            paragraph.Inlines.Add(WorkItemUIResources.Single_Space);
                                            paragraph.Inlines.Add(moreLink);
                                            paragraph.Inlines.Add(WorkItemUIResources.Single_Space);
                                            break;
                                        }
                                        paragraph.Inlines.Add(WorkItemUIResources.Single_Space);                                     
                                    }
                                }
                                else
                                {
                                    Hyperlink linkHeading = GetHyperlinkedPrefixOnlyTitle(quickInformationDto.Title, linkHeader.IconUrl, linkHeader.LinkDataList.Count, quickInformationDto.TargetPartId);		
                                    linkHeading.ToolTip = GetPrefixTooltipForLinkdata(linkHeader, quickInformationDto.Title);
                                    paragraph.Inlines.Add(linkHeading);
                                }
                            }
                            else
                            {
                                Hyperlink linkHeading = GetHyperlinkedPrefixOnlyTitle(quickInformationDto.Title, linkHeader.IconUrl, linkHeader.LinkDataList.Count, quickInformationDto.TargetPartId);		
                                linkHeading.ToolTip = GetPrefixTooltipForLinkdata(linkHeader, quickInformationDto.Title);
                                paragraph.Inlines.Add(linkHeading);
                            }
                            paragraph.Inlines.Add(new LineBreak());                        
                        }
                    }
                break;
            
                case "com.ibm.team.workitem.attribute.subscriptions":                     
                    {                        
                        // Subscribers have no item type or link header, so the user icon from the
                        // image pool is used for the heading.
                        List<WorkItemContributorWrapper> subscriptions = EditorTab.GetEditorData().GetWorkItemSubscribersList();
                        if(subscriptions!= null && subscriptions.Count > 0)
                        {
                            //in case of subscribers we cannot navigate, so added the general info link here
                            Hyperlink subscribersHeading = GetHyperlinkedPrefixTitle(quickInformationDto.Title, WorkItemImagePool.GetImageUri("user_obj.gif", "Navigator/"), subscriptions.Count, quickInformationDto.TargetPartId);
                            subscribersHeading.ToolTip = GetPrefixToolTipForSubscription(subscriptions, String.Format(WorkItemUIResources.QuickInfo_ToolTip_FORMAT, quickInformationDto.Title, subscriptions.Count));
                            paragraph.Inlines.Add(subscribersHeading);    
                            int countNumber = 1;
                            foreach (WorkItemContributorWrapper wrapper in subscriptions)
                            {
                                // The link text is the subscriber's initials from GetInitials. The
                                // full name and id appear in the tooltip from
                                // GetTooltipForSubscribers.
                                Hyperlink subscribersLink = new Hyperlink((new Run(GetInitials(wrapper.UserName))));
                                // For example, repository URI R and item id X give R +
                                // "web#action=com.ibm.team.repository.editUser&itemId=" + X.
                                subscribersLink.NavigateUri = new Uri(String.Format(USER_EDITOR_OPEN_URI, EditorTab.GetEditorData().Repository.ConnectionInfo.RepositoryURI, wrapper.ItemId));
                                subscribersLink.Click += new RoutedEventHandler(OnClickOfSuffixLinks);
                                subscribersLink.Tag = wrapper;
                                subscribersLink.ToolTip = GetTooltipForSubscribers(wrapper);
                                subscribersLink.TextDecorations = new System.Windows.TextDecorationCollection();
                                paragraph.Inlines.Add(subscribersLink);
                                countNumber++;
                                if (subscriptions.Count > 1 && countNumber <= subscriptions.Count)                                        
                                {
                                    paragraph.Inlines.Add(WorkItemUIResources.COMMA);
                                }

                                if (countNumber == 5 && subscriptions.Count > 4)
                                {
                                    Hyperlink moreLink = new Hyperlink(new Run("..."));
                                    moreLink.NavigateUri = subscribersHeading.NavigateUri;
                                    moreLink.Click += new RoutedEventHandler(OnPrefixHyperlinkClick);
                                    //more link should show all the subscribers
                                    moreLink.ToolTip = GetPrefixToolTipForSubscription(subscriptions, String.Format(WorkItemUIResources.QuickInfo_ToolTip_FORMAT, quickInformationDto.Title, subscriptions.Count));
                                    moreLink.TextDecorations = new System.Windows.TextDecorationCollection();
                                    paragraph.Inlines.Add(WorkItemUIResources.Single_Space);
                                    paragraph.Inlines.Add(moreLink);
                                    paragraph.Inlines.Add(WorkItemUIResources.Single_Space);
                                    break;
                                }

                                paragraph.Inlines.Add(WorkItemUIResources.Single_Space);                              
                            }
                            paragraph.Inlines.Add(new LineBreak());   
                        }
                    }
                break;

                case "com.ibm.team.workitem.presentation.attachments":
                    {
                        List<EditorLinksDataFields> linksHeaderList = EditorTab.GetEditorData().GetWorkItemLinkDataList();
                        if (linksHeaderList == null)
                        {
                            break;
                        }
                            
                        foreach (EditorLinksDataFields linkHeader in linksHeaderList)
                        {
                            // Only the first header with the attachment link type id is rendered;
                            // the break after the LineBreak leaves the loop.
                            if (linkHeader.Id != null && linkHeader.Id.Equals("com.ibm.team.workitem.linktype.attachment"))
                            {
                                List<LinkData> attachmentData = linkHeader.LinkDataList;
                                if(attachmentData != null)
                                {
                                    Hyperlink attachmentHeading = GetHyperlinkedPrefixTitle(quickInformationDto.Title, linkHeader.IconUrl, linkHeader.LinkDataList.Count, quickInformationDto.TargetPartId);
                                    attachmentHeading.ToolTip = GetPrefixTooltipForLinkdata(linkHeader, quickInformationDto.Title);
                                    paragraph.Inlines.Add(attachmentHeading);           
                                    int numberCount = 1;   
                                    foreach (LinkData linkData in attachmentData)
                                    {                                 
                                        // Weburi is preferred and Url is the fallback. With
                                        // neither, NavigateUri stays null.
                                        Uri navigateUri = (linkData.Weburi != null) ? new Uri(linkData.Weburi) : (linkData.Url != null)? new Uri(linkData.Url) : null;                                 
                                        string itemName = linkData.Comment;
                                        AttachmentDTO attachmentDto = linkData.Target as AttachmentDTO;
                                        // Attachments that have an AttachmentDTO target are shown
                                        // by their numeric id; others are shown by their comment.
                                        if (attachmentDto != null)
                                        {
                                            itemName = attachmentDto.Id.ToString();
                                        }	
                                        
                                        Hyperlink itemLink = new Hyperlink(new Run(itemName));
                                        itemLink.Click += new RoutedEventHandler(OnClickOfSuffixLinks);
                                        itemLink.NavigateUri = navigateUri;
                                        itemLink.Tag = linkData;
                                        itemLink.TextDecorations = new System.Windows.TextDecorationCollection();
                                        itemLink.ToolTip = GetSuffixToolTipForAttachments(itemName, linkData.Comment);
                                        paragraph.Inlines.Add(itemLink); 
                                        numberCount++;
                                        if (attachmentData.Count > 1 && numberCount <= attachmentData.Count)
                                        {
                                            paragraph.Inlines.Add(WorkItemUIResources.COMMA);
                                        }

                                        if (numberCount == 5 && attachmentData.Count > 4)
                                        {
                                            Hyperlink moreLink = new Hyperlink(new Run("..."));
                                            moreLink.NavigateUri = attachmentHeading.NavigateUri;
                                            moreLink.Click += new RoutedEventHandler(OnPrefixHyperlinkClick);
                                            moreLink.ToolTip = GetSuffixToolTipForAttachments(itemName, linkData.Comment);
                                            moreLink.TextDecorations = new System.Windows.TextDecorationCollection();
                                            paragraph.Inlines.Add(WorkItemUIResources.Single_Space);
                                            paragraph.Inlines.Add(moreLink);
                                            paragraph.Inlines.Add(WorkItemUIResources.Single_Space);
                                            break;
                                        }

                                        paragraph.Inlines.Add(WorkItemUIResources.Single_Space);                                
                                    }
                                }
                                // The LineBreak is added even when the header has no LinkDataList,
                                // so the next section still starts on a new line.
                                paragraph.Inlines.Add(new LineBreak());
                                break;
                            }
                        }
                    }
                break;

                case "com.ibm.team.workitem.presentation.approvals":
                    {
                        // Unlike the other cases, each approval header becomes its own line, with
                        // no item list or ellipsis.
                        List<EditorApprovalDataFields> linksHeaderList = EditorTab.GetEditorData().GetWorkItemApprovalsList();
                        if (linksHeaderList != null)
                        {
                            foreach (EditorApprovalDataFields linkHeader in linksHeaderList)
                            {
                                // The icon comes from the approval type when there is one,
                                // otherwise from the cumulative state.
                                Uri imageUri = (linkHeader.ApprovalType != null) ? linkHeader.ApprovalType.IconUrl : linkHeader.CumulativeState.IconUrl;
                                Image img = WorkItemImagePool.GetImageFromIconUrl(imageUri);
                                img.Height = 16;
                                img.Width = 16;
                                string titleText = GetApprovaltitle(linkHeader);
                                Hyperlink itemLink = new Hyperlink();
                                itemLink.Inlines.Add(img);
                                itemLink.Inlines.Add(WorkItemUIResources.Single_Space);
                                itemLink.Inlines.Add(titleText);
                                itemLink.Inlines.Add(WorkItemUIResources.Single_Space);
                                // The TargetName lets a click focus the approvals tab through
                                // OnPrefixHyperlinkClick.
                                itemLink.TargetName = quickInformationDto.TargetPartId;
                                itemLink.Click += new RoutedEventHandler(OnPrefixHyperlinkClick);
                                itemLink.ToolTip = GetPrefixToolTipForApproval(linkHeader, titleText);
                                itemLink.TextDecorations = new System.Windows.TextDecorationCollection();
                                paragraph.Inlines.Add(itemLink); 
                                paragraph.Inlines.Add(new LineBreak());
                            }
                        }
                    }       
                break;
           }     
        }

        /// <summary>
        /// Single-line tooltip with a subscriber's user name and user id. It returns an empty
        /// viewer if building fails.
        /// </summary>
        private FlowDocumentScrollViewer GetTooltipForSubscribers(WorkItemContributorWrapper sub)
        {
            try
            {
                FlowDocument flowDocument = new FlowDocument();
                flowDocument.FontSize = 12;
                flowDocument.FontFamily = new FontFamily("Verdana");
                flowDocument.PagePadding = new Thickness(1);
                
                Paragraph paragraph = new Paragraph();
                String tooltipText = String.Format(WorkItemUIResources.Editor_Quickinfo_Subscriber_Tooltip_Format, sub.UserName, sub.UserId);
                paragraph.Inlines.Add(tooltipText);
                flowDocument.Blocks.Add(paragraph);
                // Width is about 8 units per character. A 25-character text gets PageWidth 200, so
                // short and long names both fit on one line.
                flowDocument.PageWidth = 8 * tooltipText.Length;
                flowDocument.TextAlignment = System.Windows.TextAlignment.Left;
                flowDocument.IsOptimalParagraphEnabled = false;
                FlowDocumentScrollViewer toolTip = GetFlowDocumentForToolTip(); 
                toolTip.Document = flowDocument;

                return toolTip;
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, "EditorQuickInformationWidget::GetTooltipForSubscribers: errors " + e);
            }

            return GetFlowDocumentForToolTip();
        }
 
        /// <summary>
        /// Tooltip showing the attachment's displayed name followed by its comment, at a fixed
        /// 200-unit page width. It returns an empty viewer on failure.
        /// </summary>
        private FlowDocumentScrollViewer GetSuffixToolTipForAttachments(string linkComment, string comment)
        {
            try
            {
                FlowDocument flowDocument = new FlowDocument();
                flowDocument.FontSize = 12;
                flowDocument.FontFamily = new FontFamily("Verdana");

                Paragraph paragraph = new Paragraph();
                paragraph.Inlines.Add(linkComment);
                paragraph.Inlines.Add(WorkItemUIResources.Single_Space);
                paragraph.Inlines.Add(comment);

                flowDocument.Blocks.Add(paragraph);
                flowDocument.PageWidth = 200;
                flowDocument.IsOptimalParagraphEnabled = false;

                FlowDocumentScrollViewer toolTip = GetFlowDocumentForToolTip(); 
                toolTip.Document = flowDocument;
                return toolTip;
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, "EditorQuickInformationWidget::GetSuffixToolTipForAttachments: errors " + e);
            }

            return GetFlowDocumentForToolTip();
        }
    

        /// <summary>
        /// Raised for change set, build result and work item links, whose ToolTip is an empty
        /// string. Marking the event handled stops WPF from opening that empty tooltip, and a rich
        /// hover is shown instead. Nothing is shown when the link's LinkData has no HoverData.
        /// </summary>
        private void OnToolTipOpeningofSuffixLinks(object sender, ToolTipEventArgs e)
        {
            e.Handled = true;
            Hyperlink link = e.OriginalSource as Hyperlink;
            if (link == null)
            {
                return;
            }
            
            if (link.Tag is LinkData)
            {
                LinkData linkData = link.Tag as LinkData;
                // The mouse position relative to the link is turned into screen coordinates so the
                // hover opens at the pointer.
                Point point = PointToScreen(Mouse.GetPosition(link));
                string theIconUrl = null;

                if (linkData.IconUri != null)
                {                 
                    theIconUrl = linkData.IconUri.ToString();     
                }

                if (linkData.HoverData != null)
                {            

                    if (linkData.HoverData.RequiresAuthentication)
                    {
                        // Hover data that needs authentication is fetched with the repository and
                        // the link's web URI. The result replaces HoverData on the LinkData, so
                        // later hovers over the same link use it.
                        linkData.HoverData = RichHoverUtil.ShowHover(EditorTab.GetEditorData().Repository, linkData.Weburi, theIconUrl, linkData.Comment, point);  
                    }
                    else
                    {
                        RichHoverUtil.ShowHover(linkData.HoverData, point);
                    }
                }
            }
            else if (link.Tag is WorkItemContributorWrapper)
            {
                //In case of subscribers we are not doing a show hover.
            }
        }
       
        /// <summary>
        /// Builds the approval line text in three nested formats. First the count of approvals in
        /// the cumulative state over the total number of approvals, then that tally with the
        /// cumulative state's label, then the header name. For example, 3 approvals with 2 in the
        /// cumulative state give the counts 2 and 3. Approvals without a State count in the total
        /// but never in the first number.
        /// </summary>
        private String GetApprovaltitle(EditorApprovalDataFields linkHeader)
        { 
            int approvalCount = 0;
            int cumulativeCount = 0;
            if (linkHeader.Approvals != null && linkHeader.Approvals.Count > 0)
            {
                cumulativeCount = cumulativeCount + linkHeader.Approvals.Where<ApprovalsData>(approvalsData => (approvalsData.State != null))
                                                                        .Where<ApprovalsData>(approvalsData => approvalsData.State.StateId.Equals(linkHeader.CumulativeState.StateId)).Count();
                approvalCount = linkHeader.Approvals.Count;
            }

            String toolTipText = String.Format(WorkItemUIResources.ProgressBarWidget_ToolTip_Format1, cumulativeCount, approvalCount);  
            String approvalPercent = String.Format(WorkItemUIResources.WorkItemCopyIdSummaryText , linkHeader.CumulativeState.Label, toolTipText);
            return String.Format(WorkItemUIResources.QuickInfo_ToolTip_FORMAT, linkHeader.Name, approvalPercent);
        }

        /// <summary>
        /// Returns the flow document Scrollviewer for toolTip
        /// </summary>
        private FlowDocumentScrollViewer GetFlowDocumentForToolTip()
        {
            // Each call returns a new viewer, so every tooltip, including the error fallbacks, has
            // its own instance. Scroll bars are hidden and selection is off, so the tooltip is
            // display-only.
            return new FlowDocumentScrollViewer()
            {
                IsToolBarVisible = false,
                IsSelectionEnabled = false,
                IsTabStop = false,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
                VerticalScrollBarVisibility = ScrollBarVisibility.Hidden,
                Padding = new Thickness(1)
            }; 
        }

        /// <summary>
        /// Section heading: a 16×16 icon and the title with the item count in the prefix format, as
        /// a hyperlink without underline. Its TargetName lets a click focus the tab for targetId.
        /// </summary>
        private Hyperlink GetHyperlinkedPrefixTitle(string titleString, Uri iconUrl, int count, string targetId)
        {
            Image linkimage = WorkItemImagePool.GetImageFromIconUrl(iconUrl);
            linkimage.Height = 16;
            linkimage.Width = 16;
            linkimage.VerticalAlignment = VerticalAlignment.Center;
            linkimage.HorizontalAlignment = HorizontalAlignment.Left;
            Run titleText = new Run(String.Format(WorkItemUIResources.QuickInfo_PrefixFormat, titleString, count));
            Hyperlink prefixHyperLink = new Hyperlink();
            prefixHyperLink.Inlines.Add(linkimage);
            prefixHyperLink.Inlines.Add(WorkItemUIResources.Single_Space);
            prefixHyperLink.Inlines.Add(titleText);
            prefixHyperLink.Inlines.Add(WorkItemUIResources.Single_Space);
            prefixHyperLink.TargetName = targetId;
            prefixHyperLink.TextDecorations = new System.Windows.TextDecorationCollection();
            prefixHyperLink.Click += new RoutedEventHandler(OnPrefixHyperlinkClick);
            return prefixHyperLink;
        }

        /// <summary>
        /// Same as GetHyperlinkedPrefixTitle but formats the title with the query-link format. It
        /// is used for link headers whose item type gets no per-item links.
        /// </summary>
        private Hyperlink GetHyperlinkedPrefixOnlyTitle(string titleString, Uri iconUrl, int count, string targetId)
        {
            Image linkimage = WorkItemImagePool.GetImageFromIconUrl(iconUrl);
            linkimage.Height = 16;
            linkimage.Width = 16;
            linkimage.VerticalAlignment = VerticalAlignment.Center;
            linkimage.HorizontalAlignment = HorizontalAlignment.Left;
            Run titleText = new Run(String.Format(WorkItemUIResources.InitialWorkItemViewPage_QUERY_LINK_FORMAT, titleString, count));
            Hyperlink prefixHyperLink = new Hyperlink();
            prefixHyperLink.Inlines.Add(linkimage);
            prefixHyperLink.Inlines.Add(WorkItemUIResources.Single_Space);
            prefixHyperLink.Inlines.Add(titleText);
            prefixHyperLink.Inlines.Add(WorkItemUIResources.Single_Space);
            prefixHyperLink.TargetName = targetId;
            prefixHyperLink.TextDecorations = new System.Windows.TextDecorationCollection();
            prefixHyperLink.Click += new RoutedEventHandler(OnPrefixHyperlinkClick);
            return prefixHyperLink;
        }

        /// <summary>
        /// Returns the last space-separated word before the first colon of the link comment, such
        /// as "17" from "Task 17: Fix". Null or empty comments are returned unchanged. So is a
        /// comment whose part before the colon is a single word, in which case the whole comment is
        /// used as link text.
        /// </summary>
        private string GetCommentForData(LinkData data, string id)
        {
            string comment = data.Comment;
            if (String.IsNullOrEmpty(comment))
            {
                return comment;
            }
            try
            {
                // comment has the format {ItemType} {ID} : {Summary} e.g. {10} returns "{10}" , in case of Work item XXX-{10} returns XXX-{10}"
                string[] array = comment.Split(new Char[] { ':' });
                string[] splittedValues = array[0].Split(new Char[] { ' ' });
                {
                    if (splittedValues.Length > 1)
                    {
                        return splittedValues[splittedValues.Length - 1];//{id}
                    }
                }
            }
            catch (Exception e)
            {
                com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(TraceLevel.Error, "error splitting comment information for getting id in quick information EditorQuickInformationWidget:GetCommentForData " + e.Message);
            }
            return comment;
        }

        /// <summary>
        /// Joins the first letter of each space-separated word after trimming and upper-casing; for
        /// example, "ab cd" gives "AC". Null or empty names are returned as given. A doubled space
        /// produces an empty word, which makes Substring throw, and the name is then returned
        /// unchanged after tracing.
        /// </summary>
        private String GetInitials(String userName)
        {
            try
            {
                if (!String.IsNullOrEmpty(userName))
                {
                    String[] wordArray = userName.Trim().ToUpper().Split(' ');
                    StringBuilder initials = new StringBuilder();
                    foreach (String word in wordArray)
                    {
                        initials.Append(word.Substring(0, 1));
                    }
                    return initials.ToString();
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, e.Message);
            }
            return userName;
        }

        /// <summary>
        /// Applies the same width-minus-30 and height-minus-10 rule used when the document was
        /// built, so wrapping follows the viewer after resizes. Sizes at or below those margins
        /// leave the previous page size in place.
        /// </summary>
        private void QuickInfoViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (QuickInfoViewer.Document != null)
            {
                if (QuickInfoViewer.ActualWidth > 30)
                    QuickInfoViewer.Document.PageWidth = QuickInfoViewer.ActualWidth - 30;
                if (QuickInfoViewer.ActualHeight > 10)
                    QuickInfoViewer.Document.PageHeight = QuickInfoViewer.ActualHeight - 10;
            }
        }
    }
}
