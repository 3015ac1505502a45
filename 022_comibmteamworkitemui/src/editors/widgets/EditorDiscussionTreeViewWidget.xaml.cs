/*
 * Shows a work item's comments as a numbered, collapsible discussion in a read-only flow document
 * viewer, with a rich text box below it for composing a new comment. SetWidgetCurrentValue turns a
 * ListDTO of CommentDTOs into one CustomTreeSection per comment, and each section has a header
 * (index, creator link, date) and a body converted from HTML with its inline links kept. It also
 * clears the compose box. Text changes in the box mark the widget modified and the tab dirty;
 * UpdateSaveDataInEditorTab saves the box as XAML, converts that to HTML and stores it under
 * "internalComments". Ctrl+Space in the box inserts a work-item hyperlink or a contributor user
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.Windows.Markup;
using System.Xml;
using System.Linq.Expressions;
using com.ibm.team.process.ui.dialogs;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.rest.dto;
using System.Collections.ObjectModel;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.editors.overview;
using com.ibm.team.workitem.ui.utils.flowdocumentutils;
using com.ibm.team.workitem.ui.dialogs.workitemselection;
using com.ibm.team.workitem.ui.utils;
using RTC = com.ibm.team.RTC.NET.diagnostic;
using System.Windows.Media.TextFormatting;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.workitem.query.rest.dto;
using Run = System.Windows.Documents.Run;
using com.ibm.team.foundation.ui.labels;

namespace com.ibm.team.workitem.ui.editors.widgets {
    /// <summary>
    /// Interaction logic for EditorDiscussionTreeViewWidget.xaml
    /// </summary>
    public partial class EditorDiscussionTreeViewWidget : UserControl, IWorkItemEditorWidget {

        /// <summary>
        /// {0} is the repository URI and {1} the creator's item id; together they form the link to
        /// that user's web editor.
        /// </summary>
        private const String UserEditorOpenUri = "{0}web#action=com.ibm.team.repository.editUser&itemId={1}";


        public tabcontrols.IWorkItemEditorTab EditorTab { get; set; }

        public String AttributeIdentifier { get; set; }

        public String WidgetIdentifier { get; set; }

        public Boolean IsModified { get; set; }

        public Boolean IsValueSet { get; set; }

        public TextBlock LabelContainer { get; set; }

        public com.ibm.team.workitem.ui.editors.presentation.DetailsAttribute ControlAttribute { get; set; }

        public EditorDiscussionTreeViewWidget() {
            InitializeComponent();
            AddCommentButtonText.Text = WorkItemUIResources.LightweightWorkItemEditor_ADD_COMMENT;
            commentsTextBox.Document = new FlowDocument();
            // KeyUp stays attached for the widget's lifetime, unlike TextChanged, which
            // Subscribe/UnSubscribeToEvents switch on and off.
            commentsTextBox.KeyUp += OnCommentsTextBoxKeyUp;
        }

        /// <summary>
        /// Receives every Hyperlink click that bubbles up from the discussion document and passes
        /// it to the shared link handler.
        /// </summary>
        private void DescriptionFlowDocumentClick(object sender, RoutedEventArgs e) {
            EditorWidgetsUtil.OnHyperLinkClickOnFlowDocument(sender, e);
        }

        /// <summary>
        /// Toggles the compose area. Showing it moves focus into the box and changes the button
        /// text to the hide label; hiding it collapses only the grid and returns focus to the
        /// viewer.
        /// </summary>
        private void AddCommentButtonClick(object sender, RoutedEventArgs e) {
            if (!CommentTextBoxGrid.Visibility.Equals(Visibility.Visible)) {
                commentsTextBox.Visibility = Visibility.Visible;
                CommentTextBoxGrid.Visibility = Visibility.Visible;
                AddCommentButtonText.Text = WorkItemUIResources.Editor_Overview_Hide_Comment;
                if (commentsTextBox.Focusable) {
                    commentsTextBox.Focus();
                }
            } else {
                CommentTextBoxGrid.Visibility = Visibility.Collapsed;
                AddCommentButtonText.Text = WorkItemUIResources.LightweightWorkItemEditor_ADD_COMMENT;

                if (WidgetCommentViewer.Focusable) {
                    WidgetCommentViewer.Focus();
                }
            }
        }

        /// <summary>
        /// Wired to TextChanged. Without a tab it returns before touching IsModified.
        /// </summary>
        private void CommentsTextBoxSelectionChangedChanged(object sender, RoutedEventArgs e) {
            if (EditorTab == null) return;
            IsModified = true;
            EditorTab.SetPageDirty(e);
        }

        /// <summary>
        /// Rebuilds the whole discussion document and needs EditorTab for the repository. Headers
        /// are numbered from 1, so the third comment's header reads " 3. &lt;creator&gt;
        /// &lt;date&gt;".
        /// </summary>
        private void CreateDiscussionTreeDocument(IList<CommentDTO> comments) {
            FlowDocument flowdoc = new FlowDocument();
            ITeamRepository repository = EditorTab.GetEditorData().Repository;

            if (comments != null && comments.Count > 0) {
                for (int widx = 0; widx < comments.Count; widx++) {
                    // Create a CustomTreeSection to store Table of each record
                    CustomTreeSection ctreeSection = new CustomTreeSection();

                    CommentDTO comment = comments[widx];

                    // Create a hyperlink with the required content to add to the header section
                    Hyperlink creatorLink = new Hyperlink(new Run(comment.Creator.Name)) { NavigateUri = new Uri(String.Format(UserEditorOpenUri, repository.ConnectionInfo.RepositoryURI, comment.Creator.ItemId)) };
                    creatorLink.Click += CommentHeaderLink_Click;
                    // The tooltip fills the format resource with the creator's name and "@"
                    // followed by the user id.
                    creatorLink.ToolTip = String.Format(WorkItemUIResources.WI_HISTORY_DAY_DISPLAY_FORMAT, comment.Creator.Name, "@" + comment.Creator.UserId);

                    ctreeSection.TreeHeader.FontSize = 11;
                    ctreeSection.TreeHeader.FontWeight = FontWeights.Bold;
                    ctreeSection.TreeHeader.FontFamily = new FontFamily("Verdana");

                    ctreeSection.TreeHeader.Background = System.Windows.Media.Brushes.WhiteSmoke;
                    // A press anywhere on the header toggles the section, handled in
                    // TreeHeader_PreviewMouseLeftButtonDown.
                    ctreeSection.TreeHeader.PreviewMouseLeftButtonDown += TreeHeader_PreviewMouseLeftButtonDown;
                    ctreeSection.TreeHeader.Cursor = Cursors.Hand;

                    ctreeSection.IsCollapsed = false;

                    ctreeSection.TreeHeader.Inlines.Add(new Run(" "));
                    ctreeSection.TreeHeader.Inlines.Add(new Run((widx + 1).ToString()));
                    ctreeSection.TreeHeader.Inlines.Add(new Run(". "));
                    ctreeSection.TreeHeader.Inlines.Add(creatorLink);
                    ctreeSection.TreeHeader.Inlines.Add(new Run(" "));
                    ctreeSection.TreeHeader.Inlines.Add(new Run(DateLabelProvider.GetDateLabel(comment.CreationDate)));

                    // Create comments section of each record
                    FlowDocument commentFlowDoc = GetCommentParagraph(comment);

                    // Each block of the converted comment gets the same font, a 30-unit left
                    // indent and a border brush before it is moved into the section's body.
                    foreach (Block block in commentFlowDoc.Blocks) {
                        block.FontSize = 11;
                        block.FontFamily = new FontFamily("Verdana");
                        block.Margin = new Thickness(30, 0, 0, 0);
                        block.BorderBrush = System.Windows.Media.Brushes.SteelBlue;
                        ctreeSection.TreeBlocks.Add(block);
                    }

                    // Create a custom tree section and add header and blocks into it.
                    ctreeSection.InitializeTreeView();

                    // Add the custom tree list into the main flow document
                    flowdoc.Blocks.Add(ctreeSection);
                }
            }
            // A single handler on the whole document catches link clicks inside every comment
            // body.
            flowdoc.AddHandler(Hyperlink.ClickEvent, new RoutedEventHandler(this.DescriptionFlowDocumentClick));
            flowdoc.Background = System.Windows.Media.Brushes.Transparent;
            WidgetCommentViewer.Document = flowdoc;
            // The page width follows the grid only when the grid is wider than 30, leaving a
            // 20-unit margin: a 400-wide grid gives a page width of 380. Narrower grids leave the
            // width unchanged.
            if (WidgetCommentViewer.Document != null && CommentViewerGrid.ActualWidth > 30) {
                WidgetCommentViewer.Document.PageWidth = CommentViewerGrid.ActualWidth - 20;
            }
            if (commentsTextBox.Document != null && CommentViewerGrid.ActualWidth > 30) {
                commentsTextBox.Document.PageWidth = CommentViewerGrid.ActualWidth - 20;
            }
        }

        /// <summary>
        /// Flips the section's toggle state (a null state stays null) and re-runs
        /// InitializeTreeView so that the collapse takes effect.
        /// </summary>
        private void TreeHeader_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (sender is Paragraph) {
                CustomTreeSection section = ((Paragraph)sender).Parent as CustomTreeSection;
                if (section != null) {
                    section.toggleButton.IsChecked = (section.toggleButton.IsChecked == null ? null : !section.toggleButton.IsChecked);
                    section.InitializeTreeView();
                }
            }
        }

        /// <summary>
        /// On Ctrl+Space, reads one character backward from the caret into the buffer. If it is
        /// "@", the contributor picker inserts the id without another "@"; otherwise the work-item
        /// picker runs. Only the first buffer slot is filled, and the check looks for "@" anywhere
        /// in the built string.
        /// </summary>
        private void OnCommentsTextBoxKeyUp(Object sender, KeyEventArgs e) {
            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Space) {
                char[] values = new char[8];
                commentsTextBox.CaretPosition.GetTextInRun(LogicalDirection.Backward, values, 0, 1);
                StringBuilder sb1 = new StringBuilder();
                sb1.Append(values);
                string lastChar = sb1.ToString();
                if (!String.IsNullOrEmpty(lastChar) && lastChar.Contains("@")) {
                    GetUserForHyperlink(false);
                } else {
                    GetWorkItemForHyperlink();
                }
            }
        }

        /// <summary>
        /// Needs EditorTab for the project area. If the dialog yields no work item, nothing is
        /// inserted.
        /// </summary>
        private void GetWorkItemForHyperlink() {
            com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea = EditorTab.GetEditorData().ProjectArea;
            // open the WorkItem Selection dialog
            WorkItemSelectionDialog dialog = new WorkItemSelectionDialog(this, projectArea, true);
            explorer.attributes.WorkItemSummary wim = dialog.GetSingleWorkItem();
            if (wim != null) {
                try {
                    com.ibm.team.workitem.web.location.ResourceLocation rLocation = com.ibm.team.workitem.ui.utils.WorkItemWebUrl.GetViewWorkItemWebUrl(wim.Id.ToString(), projectArea.Parent);
                    String wiIdSummary = String.Format(WorkItemUIResources.WorkItemCopyIdSummaryText, wim.Summary, wim.Id);
                    // Create  a hyperlink to add to the Rich TextBox.
                    Hyperlink link = new Hyperlink(commentsTextBox.Selection.Start, commentsTextBox.Selection.Start);
                    link.NavigateUri = rLocation.WebURL;
                    link.TargetName = "_blank";
                    link.Inlines.Add(wiIdSummary);
                    // Moves the caret one insertion position forward and then by the link text's
                    // length, so typing continues after the link. Each ?? keeps the current caret
                    // when a move is not possible.
                    commentsTextBox.CaretPosition = commentsTextBox.CaretPosition.GetNextInsertionPosition(LogicalDirection.Forward) ?? commentsTextBox.CaretPosition;
                    if (commentsTextBox.CaretPosition != null) {
                        commentsTextBox.CaretPosition = commentsTextBox.CaretPosition.GetPositionAtOffset(wiIdSummary.Length) ?? commentsTextBox.CaretPosition;
                    }
                } catch (Exception ex) {
                    // Failures are only traced; the box is left as it was at the point of failure.
                    RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Error in EditorRichTextWidget:GetWorkItemForHyperlink" + ex.Message);
                }
            }
        }

        /// <summary>
        /// A true argument prefixes the user id with "@". The only call here passes false, because
        /// an "@" already sits before the caret.
        /// </summary>
        private void GetUserForHyperlink(bool isInsertAttntrue) {
            ITeamRepository teamRepo = EditorTab.GetEditorData().Repository;
            // open the Contributor Selection dialog
            ContributorSelectionDialog cdialog = new ContributorSelectionDialog(this, teamRepo, false, WorkItemUIResources.ContributorSelectionDialog_TITLE, WorkItemUIResources.Editor_Subscribers_AddSubscriberComment);
            WPFUtil.ShowModalDialog(cdialog);

            // DialogResult is nullable, so comparing with true skips both cancel and no result.
            if (cdialog.DialogResult == true) {

                com.ibm.team.process.common.ContributorWorkingCopy contributor = cdialog.GetSingleSelectedContributor();
                if (contributor != null) {
                    try {
                        String hyperlinkString;
                        if (isInsertAttntrue) {
                            hyperlinkString = "@" + contributor.UserId;
                        } else {
                            hyperlinkString = contributor.UserId;
                        }
                        // The id is inserted as plain text at the caret, and the caret then moves
                        // one context position forward.
                        commentsTextBox.CaretPosition.InsertTextInRun(hyperlinkString);
                        commentsTextBox.CaretPosition = commentsTextBox.CaretPosition.GetNextContextPosition(LogicalDirection.Forward);
                    } catch (Exception ex) {
                        RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Error in EditorRichTextWidget:GetUserForHyperlink" + ex.Message);
                    }
                }
            }
        }

        private void CommentHeaderLink_Click(object sender, RoutedEventArgs e) {
            EditorWidgetsUtil.OnHyperLinkClickOnFlowDocument(sender, e);
            // Marking the event handled stops it from reaching the document-level
            // Hyperlink.ClickEvent handler, which would otherwise process the same click a second
            // time.
            e.Handled = true;
        }

        private void WidgetCommentViewer_Loaded(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Re-applies the same width rule of "over 30, minus 20" whenever the grid resizes.
        /// </summary>
        private void CommentViewerGrid_SizeChanged(object sender, SizeChangedEventArgs e) {
            if (commentsTextBox.Document != null && CommentViewerGrid.ActualWidth > 30)
                commentsTextBox.Document.PageWidth = CommentViewerGrid.ActualWidth - 20;
            if (WidgetCommentViewer.Document != null && CommentViewerGrid.ActualWidth > 30)
                WidgetCommentViewer.Document.PageWidth = CommentViewerGrid.ActualWidth - 20;
        }

        /// <summary>
        /// Convert the comment into a flow document and hyperlink each hyperlink index.
        /// </summary>
        /// <param name="comment"></param>
        /// <returns></returns>
        private FlowDocument GetCommentParagraph(CommentDTO comment) {
            // Links are keyed by offset, so offsets must be unique: Dictionary.Add throws on a
            // repeated offset, and the exception reaches the caller.
            Dictionary<int, ActionLinkClass> subsIndexDictionary = new Dictionary<int, ActionLinkClass>();
            String commentContent = null;
            ContentDTO contentDto = comment;
            if (contentDto != null) {
                commentContent = contentDto.Content;
            }
            if (commentContent != null) {
                // Parse the JSON structure and fetch the hyperlink properties.
                InlineLinkDTO[] dtoLinks = comment.Links;

                if (dtoLinks != null) {
                    foreach (InlineLinkDTO inline in dtoLinks) {
                        ActionLinkClass link = new ActionLinkClass();
                        link.Offset = inline.Offset;
                        link.Length = inline.Length;
                        // Only the first entry of each URI array is taken.
                        link.LinkUri = inline.Uri[0];
                        link.WebUri = inline.Weburi[0];
                        subsIndexDictionary.Add(link.Offset, link);
                    }

                    StringBuilder contentBuilder = new StringBuilder(commentContent);
                    int contentLength = commentContent.Length;

                    // Process the links from the last offset to the first so that earlier offsets stay valid.
                    foreach (int key in subsIndexDictionary.Keys.ToList().OrderByDescending(i => i)) {

                        ActionLinkClass link = subsIndexDictionary[key];
                        // Get sub-strings in comment content
                        String subsString = commentContent.Substring(link.Offset, link.Length);

                        // This method is used for updating a link. We need to replace it with exact hyperlink tag
                        // to load it correctly. This below algo helps for the same
                        String linkStr = GetLinkString(subsString, link.LinkUri);

                        // offsetVal is the index just past the link text. When at least five
                        // characters follow it, the next four are read, and if they contain "</a>"
                        // the span is treated as already linked and left alone. Example: Offset
                        // 10, Length 5 in 100 characters gives offsetVal 15; characters 15–18 are
                        // checked, and then matches of the text within the range starting at 9 (or
                        // 0 for offset 0) and spanning 6 characters are replaced.
                        int offsetVal = link.Offset + link.Length;

                        if (offsetVal < contentLength && (offsetVal + 4) < contentLength) {
                            String tagStr = commentContent.Substring(offsetVal, 4);
                            if (!tagStr.Contains("</a>")) {
                                if (link.Offset == 0)
                                    contentBuilder.Replace(subsString, linkStr, link.Offset, link.Length + 1);
                                else
                                    contentBuilder.Replace(subsString, linkStr, link.Offset - 1, link.Length + 1);
                            }
                        } else if (offsetVal <= contentLength) {
                            // Near the end of the content there is no tag check, and the exact
                            // link range is replaced.
                            contentBuilder.Replace(subsString, linkStr, link.Offset, link.Length);
                        }
                    }
                    commentContent = contentBuilder.ToString();
                }

                // Load the string content to xaml format. This structure will help us convert it into flow document
                // object
                String xamlString = HtmlToFlowDocumentConverter.ConvertHtmlToFlowDocumentString(commentContent);
                FlowDocument fDoc;
                try {
                    fDoc = System.Windows.Markup.XamlReader.Load(new XmlTextReader(new StringReader(xamlString)) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }) as FlowDocument;
                } catch (Exception e) {
                    // On a parse failure the body falls back to one plain-text paragraph: the HTML
                    // is stripped, entities are decoded, and the creator, date and error are
                    // traced.
                    RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Error while creating document for " + comment.Creator.Name + " " + comment.CreationDate);

                    fDoc = new FlowDocument();
                    if (!String.IsNullOrEmpty(comment.Content)) {
                        commentContent = System.Web.HttpUtility.HtmlDecode(
                            HtmlToStringConverter.Convert(
                                comment.Content));
                        fDoc.Blocks.Add(new Paragraph(new Run(commentContent)));
                    }

                    RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, e.Message);
                }
                // The `as` cast yields null when the parsed root is not a FlowDocument, so an
                // empty document replaces it.
                if (fDoc == null) {
                    fDoc = new FlowDocument();
                }
                fDoc.FontSize = 12;
                fDoc.PageHeight = 2;
                return fDoc;
            }

            // A comment with no content gives an empty document.
            return new FlowDocument();
        }


        /// <summary>
        /// Builds an anchor string. For subs "42" and uri "x" the result is the literal text `
        /// &lt;a href=\"x"&gt;42&lt;/a&gt;`, which includes a leading space and a backslash before
        /// the opening quote.
        /// </summary>
        private static string GetLinkString(string subs, string uri) {
            StringBuilder linkBuilder = new StringBuilder();
            linkBuilder.Insert(0, " <a href=\\");

            int index = linkBuilder.Length;
            linkBuilder.Insert(index, "\"");
            linkBuilder.Append(uri);

            index = linkBuilder.Length;
            linkBuilder.Insert(index, "\">"); // Should insert a end tag to complete hyer link formation. 
            linkBuilder.Append(subs);
            linkBuilder.Append("</a>");

            return linkBuilder.ToString();
        }

        #region IWorkItemEditorWidget Members
        /// <summary>
        /// Must stay paired with UnSubscribeToEvents; the two only add and remove the TextChanged
        /// handler.
        /// </summary>
        public void SubscribeToEvents() {
            commentsTextBox.TextChanged += CommentsTextBoxSelectionChangedChanged;
        }

        public void UnSubscribeToEvents() {
            commentsTextBox.TextChanged -= CommentsTextBoxSelectionChangedChanged;
        }

        public bool HasIconDisplay() {
            return false;
        }

        /// <summary>
        /// False places the label above the widget instead of beside it.
        /// </summary>
        public virtual bool IsLabelOrientationHorizontal() {
            return false;
        }

        /// <summary>
        /// Left empty; the content arrives only through SetWidgetCurrentValue.
        /// </summary>
        public virtual void SetWidgetDataContext(object context) {
        }

        /// <summary>
        /// Each item is cast to CommentDTO. A different type throws, and the exception is caught
        /// and traced before the flags are set. A null context skips the rebuild but still clears
        /// the box and sets the flags. An empty list yields an empty discussion.
        /// </summary>
        public virtual void SetWidgetCurrentValue(object context) {
            UnSubscribeToEvents();
            ObservableCollection<CommentDTO> commentList = new ObservableCollection<CommentDTO>();
            ListDTO cmntList = context as ListDTO;
            try {
                if (cmntList != null) {
                    if (cmntList.Items != null && cmntList.Items.Length > 0) {
                        for (int cmidx = 0; cmidx < cmntList.Items.Length; cmidx++) {
                            commentList.Add(((CommentDTO)cmntList.Items[cmidx]));
                        }
                    }
                    CreateDiscussionTreeDocument(commentList);
                }

                // The compose box is emptied after each load, so a draft does not survive a
                // refresh.
                if (commentsTextBox.Document != null)
                    commentsTextBox.Document.Blocks.Clear();

                IsModified = false;
                IsValueSet=true;

            } catch (Exception e) {
                RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, e.Message);
            }
            SubscribeToEvents();
        }

        /// <summary>
        /// A non-empty string context is saved directly as "internalComments" and dirties the tab.
        /// Null, empty or non-string contexts are ignored. A missing tab throws, and the exception
        /// is caught and traced.
        /// </summary>
        public void SetWidgetModifiedValue(Object context) {
            UnSubscribeToEvents();
            try {
                string notes = context as string;
                if (!String.IsNullOrEmpty(notes)) {
                    IsModified = true;
                    EditorTab.SetPageDirty(new EventArgs());
                    EditorTab.UpdateSaveAttributeData("internalComments", notes);
                }
            } catch (Exception ex) {
                RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, ex.Message);
            }
            SubscribeToEvents();
        }

        /// <summary>
        /// The trimmed plain text is used only to decide whether anything was typed;
        /// whitespace-only input saves nothing. The saved form is the full range serialized as XAML
        /// and then converted to HTML.
        /// </summary>
        public virtual void UpdateSaveDataInEditorTab() {
            if (IsModified) {
                try {
                    TextRange textRange = new TextRange(
                        commentsTextBox.Document.ContentStart,
                        commentsTextBox.Document.ContentEnd
                    );
                    String notes = textRange.Text;
                    if (!String.IsNullOrEmpty(notes))
                        notes = notes.Trim();

                    if (!String.IsNullOrEmpty(notes)) {
                        using (MemoryStream ms = new MemoryStream()) {
                            textRange.Save(ms, DataFormats.Xaml);
                            // The stream is rewound to its start so the reader reads the XAML just
                            // written.
                            ms.Seek(0, SeekOrigin.Begin);
                            string xamlString = null;
                            using (StreamReader streamReader = new StreamReader(ms)) {
                                xamlString = streamReader.ReadToEnd();
                            }
                            String htmlString = HtmlFromXamlConverter.ConvertXamlToHtml(xamlString);
                            EditorTab.UpdateSaveAttributeData("internalComments", htmlString);
                        }
                    }
                } catch (Exception ex) {
                    RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, ex.Message);
                }

                // Cleared even when saving failed or nothing was saved.
                IsModified = false;
            }
        }

        #endregion

    }

    #region Tree View Items

    /// <summary>
    /// To handle template selector for tree view items
    /// </summary>
    public class CommentsTemplateSelector : DataTemplateSelector {
        /// <summary>
        /// Picks a template from the item's type by looking up a named HierarchicalDataTemplate
        /// from the container's resources. It returns null for a null item, any other type, or a
        /// template that is not found.
        /// </summary>
        public override DataTemplate SelectTemplate(object item,
            DependencyObject container) {
            if (item != null) {
                if (item is CommentHeaderItem)
                    return (container as FrameworkElement).TryFindResource("CommentHeaderViewTemplate") as
                        HierarchicalDataTemplate;
                else if (item is CommentContentItem)
                    return (container as FrameworkElement).TryFindResource("CommentContentViewTemplate") as
                        HierarchicalDataTemplate;
            }
            return null;
        }
    }

    /// <summary>
    /// Adds no members to TreeItem; its type alone lets CommentsTemplateSelector pick the header
    /// template.
    /// </summary>
    class CommentHeaderItem : TreeItem {
        public CommentHeaderItem(String name, System.Uri icon, TreeItem parent)
            : base(name, icon, parent) { }
    }
    #endregion
}
