/*
 * Shows a work item's comments as a tree and lets the user write a new comment in a text box that
 * appears on demand. The host hands the comment list to SetCurrentValues, which rebuilds the tree
 * with one expanded node per comment, holding its plain text. The text box is built once in the
 * constructor and bound to the Content property of a ContentDTO kept as its DataContext. It is
 * added to or removed from a third grid row as the link toggles between add and hide. After
 * SubscribeToUIEvents, every edit hands that DTO to the editor context, so SetContext has to come
 * first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Shapes;

using System.Resources;

using com.ibm.team.repository.dtos;
using dtos = com.ibm.team.workitem.rest.dto;
using com.ibm.team.foundation.ui.labels;
using System.Windows.Markup;
using com.ibm.team.workitem.ui.resources;
using System.Web;
using com.ibm.team.foundation.ui.util;


namespace com.ibm.team.workitem.ui.dialogs.lightweightworkitemeditor.slots
{
    public partial class DiscussionSection : UserControl
    {
        /// <summary>
        /// Receives the comment being typed. commentsTextBox_TextChanged dereferences it, so it has
        /// to be set before SubscribeToUIEvents lets that handler run.
        /// </summary>
        LightweightWorkItemEditorContext context;

        /// <summary>
        /// Built once by the constructor and moved in and out of the grid rather than recreated, so
        /// text typed before hiding is still there when the box is shown again.
        /// </summary>
        public TextBox commentsTextBox;

        /// <summary>
        /// Filled by AddToRequiredPropertiesMap. A duplicate name only repeats the same check in
        /// IsRequiredPropertiesSet.
        /// </summary>
        private readonly List<string> requiredProperties
            = new List<string>();

        public DiscussionSection()
        {
            // The generated fields addCommentTextBlock and discussionGrid exist only after this
            // call, and ShowAddCommentsLink needs both of them plus the text box, so the three
            // calls must stay in this order.
            InitializeComponent();
            CreateCommentsTextBox();
            ShowAddCommentsLink();
        }


        public void SetContext(LightweightWorkItemEditorContext editorContext)
        {
            context = editorContext;
        }

        public void SubscribeToUIEvents()
        {
            // Because the binding updates on PropertyChanged, this handler runs on every
            // keystroke.
            commentsTextBox.TextChanged += new TextChangedEventHandler(commentsTextBox_TextChanged);
        }

        public void UnSubscribeToUIEvents()
        {
            // A freshly created delegate still removes the earlier subscription, since delegates
            // with the same target and method compare equal.
            commentsTextBox.TextChanged -= new TextChangedEventHandler(commentsTextBox_TextChanged);
        }

        public void SetCurrentValues(string attributeName, Value attributeValue)
        {
            ObservableCollection<dtos.CommentDTO> comments = new ObservableCollection<dtos.CommentDTO>();
            // The value must be a ListDTO, or the cast throws. A null or empty Items array
            // produces an empty collection, which clears the tree.
            dtos.ListDTO itemList = (dtos.ListDTO)attributeValue;
            if (itemList.Items != null && itemList.Items.Length > 0)
            {
                for (int i = 0; i < itemList.Items.Length; i++)
                {
                    comments.Add((dtos.CommentDTO)itemList.Items[i]);
                }
            }
            
            CreateTreeItems(comments);
        }

        public void AddToRequiredPropertiesMap(string attributeName)
        {
            requiredProperties.Add(attributeName);
        }

        /// <summary>
        /// Only the "internalComments" name is actually checked; any other registered name passes.
        /// For example, with "internalComments" registered and an empty box, the result is false.
        /// With nothing registered, the result is true.
        /// </summary>
        public bool IsRequiredPropertiesSet()
        {
            foreach (string property in requiredProperties)
            {
                switch (property)
                {
                    case "internalComments":
                        if (string.IsNullOrEmpty(commentsTextBox.Text))
                        {
                            return false;
                        }
                        break;
                }
            }
            return true;
        }


        // Private functions

        private void CreateCommentsTextBox()
        {
            // The new ContentDTO is the object whose Content the binding writes, and the same
            // instance is passed on to the context on each change.
            commentsTextBox = new TextBox()
            {
                Margin = new Thickness(5, 5, 5, 5),
                VerticalScrollBarVisibility = ScrollBarVisibility.Visible,
                AcceptsReturn = true,
                TextWrapping = TextWrapping.Wrap,
                DataContext = new dtos.ContentDTO()
            };
            
            Binding bindClauseTextBoxToData = new Binding();
            bindClauseTextBoxToData.Path = new PropertyPath("Content");
            // Writing Content on every change, rather than on focus loss, means context.Comments
            // already holds the current text when the TextChanged handler runs.
            bindClauseTextBoxToData.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            commentsTextBox.SetBinding(TextBox.TextProperty, bindClauseTextBoxToData);
        }

        private void CreateTreeItems(ObservableCollection<dtos.CommentDTO> comments)
        {
            // The tree is cleared before it is rebuilt, so calling SetCurrentValues again replaces
            // the shown comments rather than appending to them.
            if (discussionTree.HasItems)
            {
                discussionTree.Items.Clear();
            }

            if (comments != null && comments.Count > 0)
            {
                for (int i = 0; i < comments.Count; i++)
                {
                    dtos.CommentDTO comment = comments[i];

                    TreeViewItem firstLevelItem = new TreeViewItem();
                    // Numbering starts at 1, so the third comment gets "3". The creator name and
                    // the date label fill the other two placeholders of the resource format.
                    firstLevelItem.Header = string.Format(WorkItemUIResources.DiscussionSection_CommentHeader, 
                        (i + 1).ToString(), comment.Creator.Name, DateLabelProvider.GetDateLabel(comment.CreationDate));

                    TreeViewItem secondLevelItem = new TreeViewItem();
                    // The HTML markup is stripped first, then entities are decoded, so "&amp;lt;"
                    // in stored text shows as "&lt;".
                    secondLevelItem.Header = HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(comment.Content));
                    firstLevelItem.Items.Add(secondLevelItem);

                    // Each comment node starts expanded so that its text is visible without a
                    // click.
                    firstLevelItem.IsExpanded = true;
                    discussionTree.Items.Add(firstLevelItem);
                }
            }
        }

        private void addCommentLink_Click(object sender, RoutedEventArgs e)
        {
            // The link's current text decides the direction of the toggle. Both the add link and
            // the hide link route their clicks here.
            if (addCommentTextBlock.Text == WorkItemUIResources.LightweightWorkItemEditor_ADD_COMMENT)
            {
                ShowHideCommentsLink();
            }
            else
            {
                ShowAddCommentsLink();
            }
        }

        private void commentsTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The binding has already copied the text into the DTO's Content, so this only points
            // the context at that same object.
            context.Comments = (dtos.ContentDTO)commentsTextBox.DataContext;
        }

        private void ShowHideCommentsLink()
        {
            addCommentTextBlock.Inlines.Clear();
            Run hideCommentLinkText = new Run(WorkItemUIResources.LightweightWorkItemEditor_HIDE_COMMENT);

            Hyperlink hideCommentLink = new Hyperlink(hideCommentLinkText);
            hideCommentLink.Click += new RoutedEventHandler(addCommentLink_Click);

            addCommentTextBlock.Inlines.Add(hideCommentLink);

            // The new row copies the height of row 1. The text box goes into index 2, the row just
            // added, and takes focus so the user can type at once.
            RowDefinition row = new RowDefinition();
            row.Height = discussionGrid.RowDefinitions[1].Height;
            discussionGrid.RowDefinitions.Add(row);
            discussionGrid.Children.Add(commentsTextBox);
            Grid.SetRow(commentsTextBox, 2);
            commentsTextBox.Focus();
        }

        private void ShowAddCommentsLink()
        {
            addCommentTextBlock.Inlines.Clear();
            Run addCommentLinkText = new Run(WorkItemUIResources.LightweightWorkItemEditor_ADD_COMMENT);

            Hyperlink addCommentLink = new Hyperlink(addCommentLinkText);
            addCommentLink.Click += new RoutedEventHandler(addCommentLink_Click);

            addCommentTextBlock.Inlines.Add(addCommentLink);

            // The check means the constructor's call, made before the box was ever shown, leaves
            // the grid alone. RemoveAt(2) drops the row that ShowHideCommentsLink added.
            if (discussionGrid.Children.Contains(commentsTextBox))
            {
                discussionGrid.Children.Remove(commentsTextBox);
                discussionGrid.RowDefinitions.RemoveAt(2);
            }
        }
    }
}
