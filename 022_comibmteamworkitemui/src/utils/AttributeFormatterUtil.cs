/*
 * Turns work-item attribute lists into FlowDocuments for display, plus two helpers that read a
 * single label. Each document method shows at most MaxEntries items, one per line, and gathers the
 * labels of any later items into one localized "More" LinkAttributeData. Approvals appear as bold
 * labels, while link items become clickable LinkAttributeData built from each item's comment and
 * URL. Null or empty input gives an empty document or an empty string, never null.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Collections.Generic;

using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.explorer;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.rest.dto;

namespace com.ibm.team.workitem.ui.utils
{
    public class AttributeFormatterUtil
    {
        /// <summary>
        /// Caps the inline entries; with 13 items, indices 0 to 9 are shown and the labels at 10 to
        /// 12 go into the "More" entry.
        /// </summary>
        protected const int MaxEntries = 10;
        
        public static FlowDocument GetDocumentForApprovals(AttributeValue attributeValue, Visual parent)
        {
            FlowDocument document = new FlowDocument();
            if (attributeValue != null)
            {
                ListDTO listInfo = attributeValue.ListInfo;
                if (listInfo != null && listInfo.Items != null)
                {
                    Paragraph paragraph = new Paragraph();
                    paragraph.LineHeight = 11;
                    // Items of other types or with empty labels still use up slots in these ten,
                    // so fewer than ten lines can appear even when more items exist.
                    int len = Math.Min(listInfo.Items.Length, AttributeFormatterUtil.MaxEntries);

                    for (int i = 0; i < len; i++)
                    {
                        if (listInfo.Items[i] is UIItemDTO)
                        {
                            UIItemDTO itemInfo = listInfo.Items[i] as UIItemDTO;
                            if (!string.IsNullOrEmpty(itemInfo.Label))
                            {
                                paragraph.Inlines.Add(new Bold(new Run(itemInfo.Label)));
                                paragraph.Inlines.Add(new LineBreak());
                            }
                        }
                    }

                    // Labels after the cap are collected without an empty check, so null or empty
                    // labels can be passed on to the "More" entry.
                    if (listInfo.Items.Length > len)
                    {
                        List<string> data = new List<string>();
                        for (int i = len; i < listInfo.Items.Length; i++)
                        {
                            if (listInfo.Items[i] is UIItemDTO)
                            {
                                data.Add(((UIItemDTO)listInfo.Items[i]).Label);
                            }
                        }
                        // This constructor takes the list of extra labels together with the
                        // repository and work item IDs, unlike the per-link constructor.
                        LinkAttributeData attributeData = new LinkAttributeData(parent,
                            new Run(WorkItemUIResources.More), data, attributeValue.RepositoryId, attributeValue.WorkitemId);
                        paragraph.Inlines.Add(attributeData);
                        paragraph.Inlines.Add(new LineBreak());
                    }
                    document.Blocks.Add(paragraph);
                }
            }
            return document;
        }

        /// <summary>
        /// Works like GetDocumentForApprovals but for LinkDTO items, showing each one as a
        /// LinkAttributeData labelled by its comment and has no fixed line height.
        /// </summary>
        public static FlowDocument GetDocumentForLinkAttributes(AttributeValue attributeValue, Visual parent)
        {
            FlowDocument document = new FlowDocument();
            if (attributeValue != null)
            {
                ListDTO listInfo = attributeValue.ListInfo;
                string repositoryId = attributeValue.RepositoryId;
                if (listInfo != null && listInfo.Items != null)
                {
                    Paragraph paragraph = new Paragraph();
                    int len = Math.Min(listInfo.Items.Length, AttributeFormatterUtil.MaxEntries);

                    for (int i = 0; i < len; i++)
                    {
                        if (listInfo.Items[i] is LinkDTO)
                        {
                            LinkDTO itemInfo = listInfo.Items[i] as LinkDTO;
                            // A link appears only when both its comment and its URL are non-empty.
                            if (!string.IsNullOrEmpty(itemInfo.Comment) && !string.IsNullOrEmpty(itemInfo.Url))
                            {
                                LinkAttributeData attributeData = new LinkAttributeData(parent,
                                    new Run(itemInfo.Comment), repositoryId, itemInfo.Comment, itemInfo.Url);
                                paragraph.Inlines.Add(attributeData);
                                paragraph.Inlines.Add(new LineBreak());
                            }
                        }
                    }

                    // Only the comments of links after the cap are passed to the "More" entry;
                    // their URLs are not.
                    if (listInfo.Items.Length > len)
                    {
                        List<string> data = new List<string>();
                        for (int i = len; i < listInfo.Items.Length; i++)
                        {
                            if (listInfo.Items[i] is LinkDTO)
                            {
                                data.Add(((LinkDTO)listInfo.Items[i]).Comment);
                            }
                        }
                        LinkAttributeData attributeData = new LinkAttributeData(parent,
                            new Run(WorkItemUIResources.More), data, repositoryId, attributeValue.WorkitemId);
                        paragraph.Inlines.Add(attributeData);
                        paragraph.Inlines.Add(new LineBreak());
                    }
                    document.Blocks.Add(paragraph);
                }
            }
            return document;
        }
        /// <summary>
        /// Reads the label of the first list item, not the last one; it returns an empty string
        /// when the list is missing or empty, when that item is not a UIItemDTO, or when its label
        /// is null.
        /// </summary>
        public static string GetLastCommentInfo(AttributeValue attributeValue)
        {
            var lastComment = string.Empty;
            if (attributeValue != null && attributeValue.ListInfo != null && attributeValue.ListInfo.Items != null && attributeValue.ListInfo.Items.Length > 0)
            {                
                var firstComment = attributeValue.ListInfo.Items[0] as UIItemDTO;
                if (firstComment != null && firstComment.Label != null)
                    lastComment = firstComment.Label;
            }
            return lastComment;
        }

        /// <summary>
        /// Returns the comment of the first item when that item is a LinkDTO, and an empty string
        /// in every other case.
        /// </summary>
        public static string GetContributorLabel(ListDTO listDto)
        {
            if (listDto != null && listDto.Items != null && listDto.Items.Length > 0)
            {
                LinkDTO linkDto = listDto.Items[0] as LinkDTO;
                if (linkDto != null && linkDto.Comment != null)
                    return linkDto.Comment;
            }
            return string.Empty;
        }
    }
}
