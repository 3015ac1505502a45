/*
 * Shows the tags of a set of work items in one list, together with how many of the items carry
 * each tag. The user can add a tag to all items, rename a tag, remove the selected tags, or give
 * the selected tags to every item. The constructor sets up three maps: item id to tag list, tag to
 * item count, and, starting empty, changed item id to resulting tag list. Each button handler
 * edits these maps and then calls RefreshList, which rebuilds the bound rows from the tag counts.
 * The changed-items map, read through GetMapofItemIDandTags, holds the same list objects as the
 * per-item map, so an edit made through either map shows in both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using com.ibm.team.foundation.common.util;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.filters;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui.wpf;

using com.ibm.team.workitem.common.model;

using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.explorer;

using com.ibm.team.workitem.common;

namespace com.ibm.team.workitem.ui.dialogs.editorinputs
{
    /// <summary>
    /// Interaction logic for TagSelectionDialog.xaml
    /// </summary>
    public partial class TagSelectionDialog : RTCDialog
    {

        /// <summary>
        /// A single row of the tag list, holding the tag text and the count text shown beside it.
        /// </summary>
        class TagListViewEntry
        {
            public string TagLabel { get; private set; }
            public string TagCount { get; private set; }

            /// <summary>
            /// countString is the number of work items carrying the tag and count is the number of
            /// work items in the dialog. When the tag is on every item, or there are no items, the
            /// All literal is shown; otherwise both numbers go into the resource format, so a tag
            /// on 2 of 5 items yields string.Format(format, 2, 5).
            /// </summary>
            public TagListViewEntry(string tagKey, int countString, int count)
            {
                this.TagLabel = tagKey;
                if (count == 0 || countString == count)
                {
                    this.TagCount = WorkItemUIResources.All_Literal;
                }
                else
                {
                    this.TagCount = string.Format(WorkItemUIResources.ProgressBarWidget_ToolTip_Format1, countString, count);
                }

            }
        }

        /// <summary>
        /// Maps each work item id to that item's current tag list, including edits made in the
        /// dialog. Its key count is the item total that every count is compared with.
        /// </summary>
        Dictionary<string, List<String>> tagsMapforWorkItem;
        /// <summary>
        /// Gets an entry only for items that some action changed, and each entry is the very list
        /// object stored in tagsMapforWorkItem for that id. It stays empty when the user changes
        /// nothing.
        /// </summary>
        Dictionary<string, List<String>> ModifiedtagsMapforWorkItem;
        /// <summary>
        /// Maps each tag to the number of items carrying it, and its keys decide which rows are
        /// shown. Keys use the default case-sensitive comparer, so "Bug" and "bug" appear as
        /// separate rows.
        /// </summary>
        Dictionary<string, int> tagCountMap;
        /// <summary>
        /// Bound as the list's DataContext; RefreshList clears and refills it after each change.
        /// </summary>
        ObservableCollection<TagListViewEntry> TagDataContext;

        /// <summary>
        /// InitializeComponent must run first, because the named controls used later (ButtonPanel,
        /// TagListView) exist only after it. The maps are created before InitializeUI, which fills
        /// them and then calls RefreshList.
        /// </summary>
        public TagSelectionDialog(System.Windows.DependencyObject parent, List<WorkItemListViewItem> workItems)
        {
            InitializeComponent();
            WPFUtil.ParentToWin32Window(parent, this);
            this.tagsMapforWorkItem = new Dictionary<string, List<string>>();
            this.TagDataContext = new ObservableCollection<TagListViewEntry>();
            this.ModifiedtagsMapforWorkItem = new Dictionary<string, List<string>>();
            this.tagCountMap = new Dictionary<string, int>();
            InitializeButtonPanel();
            this.TagListView.DataContext = this.TagDataContext;
            InitializeUI(workItems);
        }

        /// <summary>
        /// The action button starts disabled and is enabled by the first selection change, while
        /// cancel stays available throughout.
        /// </summary>
        private void InitializeButtonPanel()
        {
            this.ButtonPanel.SetActionHandler(this);
            this.ButtonPanel.EnableActionButton = false;
            this.ButtonPanel.EnableCancelButton = true;
        }

        /// <summary>
        /// Item ids must be distinct, since Dictionary.Add throws ArgumentException for a second
        /// item with the same id. A Tags value of "a, b,,c" is split on commas, the empty piece is
        /// skipped and the rest are trimmed, giving that item the list [a, b, c].
        /// </summary>
        private void InitializeUI(List<WorkItemListViewItem> workItems) {
            
            foreach (WorkItemListViewItem workItem in workItems)
            {
                this.tagsMapforWorkItem.Add(workItem.ItemId, new List<string>());
                if (!string.IsNullOrEmpty(workItem.Tags))
                {
                    String[] tags = workItem.Tags.Split(',');
                    foreach (String tag in tags) {
                        if (!string.IsNullOrEmpty(tag))
                        {
                            string trimmedTag = tag.Trim();
                            if (!this.tagsMapforWorkItem[workItem.ItemId].Contains(trimmedTag))
                            {
                                this.tagsMapforWorkItem[workItem.ItemId].Add(trimmedTag);
                            }
                            // Each tag occurrence raises that tag's count by one, so when two
                            // items are both tagged "a" the count of "a" ends at 2.
                            if (this.tagCountMap.ContainsKey(trimmedTag))
                            {
                                this.tagCountMap[trimmedTag] = this.tagCountMap[trimmedTag] + 1;
                            }
                            else {
                                this.tagCountMap.Add(trimmedTag, 1);
                            }
                        }
                    }
                }
            }

            this.RefreshList();
        }

        /// <summary>
        /// Rows follow the key enumeration order of tagCountMap, and each row's count is compared
        /// with the number of work items. Selecting the last row raises SelectionChanged, which
        /// enables the buttons; when there are no tags, no selection is set.
        /// </summary>
        private void RefreshList()
        {
            this.TagDataContext.Clear();
            var tagsCollection = this.tagCountMap.Keys;
            foreach (String tagKey in tagsCollection)
            {
                this.TagDataContext.Add(new TagListViewEntry(tagKey, this.tagCountMap[tagKey], this.tagsMapforWorkItem.Count));         
            }
            if (tagsCollection.Count > 0)
            {
                TagListView.SelectedIndex = tagsCollection.Count - 1;
            }
        }

        /// <summary>
        /// Editing needs exactly one row, so a multi-selection disables it. Remove and Assign All
        /// are enabled on any selection change, even one that empties the selection; their handlers
        /// then loop over nothing and just refresh.
        /// </summary>
        private void TagListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Button_EditTag.IsEnabled = TagListView.SelectedItems.Count == 1;
            this.Button_Remove.IsEnabled = true;
            this.Button_AssignAll.IsEnabled = true;
            this.ButtonPanel.EnableActionButton = true;
        }

        /// <summary>
        /// A new tag's count is set to the number of work items, so its row shows the All text, and
        /// the tag is appended to every item. A name that is empty after trimming, or that is
        /// already a tag, is ignored without a message.
        /// </summary>
        private void Button_NewTag_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            StringInput input = new StringInput(WorkItemUIResources.ChangeTags_Title, string.Empty);
            WPFUtil.ShowModalDialog(input);
            bool? result = input.DialogResult;
            if (result == true && !string.IsNullOrEmpty(input.input))
            {
                string tagName = input.input.Trim();
                if (!string.IsNullOrEmpty(tagName) && !this.tagCountMap.ContainsKey(tagName))
                {
                    //Add tagName to Map
                    this.tagCountMap.Add(tagName.Trim(), this.tagsMapforWorkItem.Count);
                    //Add Tag Against every work item
                    Dictionary<string,List<string>>.KeyCollection workItemIds = this.tagsMapforWorkItem.Keys;
                    // Whichever branch runs, the tag ends up in the list held by
                    // tagsMapforWorkItem, because the changed map's list is the same object; the
                    // else branch only registers that list as changed.
                    foreach (string workItemId in workItemIds) {
                        if (this.ModifiedtagsMapforWorkItem.ContainsKey(workItemId))
                        {
                            this.ModifiedtagsMapforWorkItem[workItemId].Add(tagName);
                        }
                        else
                        {
                            List<string> tempTagList = this.tagsMapforWorkItem[workItemId];
                            tempTagList.Add(tagName);
                            this.ModifiedtagsMapforWorkItem.Add(workItemId, tempTagList);
                        }
                    }
                    //ReFresh list
                    this.RefreshList();
                }
            }
        }

        

        /// <summary>
        /// Renames the selected tag on every item that carries it and keeps its count. The first
        /// check compares the untrimmed input, so entering " bug" for "bug" passes it, is then
        /// trimmed to "bug", finds that key already present, and changes nothing. Renaming to any
        /// other existing tag is ignored the same way.
        /// </summary>
        private void Button_EditTag_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            TagListViewEntry tagListViewEntry = this.TagListView.SelectedItem as TagListViewEntry;
            if (tagListViewEntry == null)
            {
                return;
            }
            string oldTagName = tagListViewEntry.TagLabel;
            StringInput input = new StringInput(WorkItemUIResources.ChangeTags_Title,string.Empty, oldTagName);
            WPFUtil.ShowModalDialog(input);
            bool? result = input.DialogResult;
            if (result == true && !string.IsNullOrEmpty(input.input) && input.input != oldTagName)
            {
                string newTagName = input.input.Trim();
                if (this.tagCountMap.ContainsKey(oldTagName) && !string.IsNullOrEmpty(newTagName) && !this.tagCountMap.ContainsKey(newTagName))
                {
                    int oldTagCount = this.tagCountMap[oldTagName];
                    this.tagCountMap.Remove(oldTagName);
                    this.tagCountMap.Add(newTagName, oldTagCount);
                    Dictionary<string, List<string>>.KeyCollection workItemIds = this.tagsMapforWorkItem.Keys;
                    foreach (string workItemId in workItemIds)
                    {
                        if (this.tagsMapforWorkItem[workItemId].Contains(oldTagName))
                        {
                            // An item already in the changed map holds the same list as
                            // tagsMapforWorkItem, so these two calls perform the rename in both
                            // maps at once.
                            if (this.ModifiedtagsMapforWorkItem.ContainsKey(workItemId))
                            {
                                this.ModifiedtagsMapforWorkItem[workItemId].Remove(oldTagName);
                                this.ModifiedtagsMapforWorkItem[workItemId].Add(newTagName);
                            }
                            else
                            {
                                // In this branch the list is shared with tagsMapforWorkItem, so
                                // the Remove below acts on that same list a second time and the Add below is skipped.
                                List<string> tempTagList = this.tagsMapforWorkItem[workItemId];
                                tempTagList.Remove(oldTagName);
                                tempTagList.Add(newTagName);
                                this.ModifiedtagsMapforWorkItem.Add(workItemId, tempTagList);
                            }
                            this.tagsMapforWorkItem[workItemId].Remove(oldTagName);
                            if (!this.tagsMapforWorkItem[workItemId].Contains(newTagName)) this.tagsMapforWorkItem[workItemId].Add(newTagName);
                        }
                    }
                    this.RefreshList();
                }
            }
        }

        /// <summary>
        /// Removes each selected tag from the counts and from every item that carries it. An item
        /// enters the changed map only if it carried a removed tag. RefreshList runs once, after
        /// the loop, because clearing the bound collection changes SelectedItems, which is being
        /// enumerated here.
        /// </summary>
        private void Button_Remove_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IList tagsSelected = this.TagListView.SelectedItems;
            foreach (TagListViewEntry tagentry in tagsSelected)
            {
                string removeTag = tagentry.TagLabel;
                if(this.tagCountMap.ContainsKey(removeTag)){
                    this.tagCountMap.Remove(removeTag);
                    Dictionary<string, List<string>>.KeyCollection workItemIds = this.tagsMapforWorkItem.Keys;
                    foreach (string workItemId in workItemIds)
                    {
                        if (this.tagsMapforWorkItem[workItemId].Contains(removeTag))
                        {
                            if (this.ModifiedtagsMapforWorkItem.ContainsKey(workItemId))
                            {
                                this.ModifiedtagsMapforWorkItem[workItemId].Remove(removeTag);
                            }
                            else
                            {
                                List<string> tempTagList = this.tagsMapforWorkItem[workItemId];
                                tempTagList.Remove(removeTag);
                                this.ModifiedtagsMapforWorkItem.Add(workItemId, tempTagList);
                            }
                            // This list is the one just edited, so this second Remove normally
                            // finds nothing; List.Remove drops only the first match and returns
                            // false when there is none.
                            this.tagsMapforWorkItem[workItemId].Remove(removeTag);
                        }
                    }
                }
            }
            this.RefreshList();
        }

        /// <summary>
        /// Gives each selected tag to every work item and sets its count to the item total, so its
        /// row shows All. Only items that lacked the tag are added to the changed map.
        /// </summary>
        private void Button_AssignAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IList tagsSelected = this.TagListView.SelectedItems;
            foreach (TagListViewEntry tagentry in tagsSelected)
            {
                string assignTag = tagentry.TagLabel;
                if (this.tagCountMap.ContainsKey(assignTag))
                {
                    this.tagCountMap[assignTag] = this.tagsMapforWorkItem.Count;
                    Dictionary<string, List<string>>.KeyCollection workItemIds = this.tagsMapforWorkItem.Keys;
                    foreach (string workItemId in workItemIds)
                    {
                        if (!(this.tagsMapforWorkItem[workItemId].Contains(assignTag)))
                        {
                            this.tagsMapforWorkItem[workItemId].Add(assignTag);
                            if (this.ModifiedtagsMapforWorkItem.ContainsKey(workItemId))
                            {
                                // The tag was added to the item's list just above, and the changed
                                // map holds that same list, so these Contains checks find the tag
                                // and keep it from being added a second time.
                                if (!this.ModifiedtagsMapforWorkItem[workItemId].Contains(assignTag)) this.ModifiedtagsMapforWorkItem[workItemId].Add(assignTag);
                            }
                            else
                            {
                                 List<string> tempTagList = this.tagsMapforWorkItem[workItemId];
                                 if (!tempTagList.Contains(assignTag)) tempTagList.Add(assignTag);
                                 this.ModifiedtagsMapforWorkItem.Add(workItemId, tempTagList);
                            }
                        }
                    }
                }
            }
            this.RefreshList();
        }


        /// <summary>
        /// Returns the live dictionary, not a copy. Each value is that item's full tag list after
        /// all edits, and items that no action reached are absent.
        /// </summary>
        public Dictionary<string, List<string>> GetMapofItemIDandTags() {
            return this.ModifiedtagsMapforWorkItem;
        }

    }
}
