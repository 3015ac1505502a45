/*
 * Copies the web URLs of chosen work items to the clipboard, one URL per text line, together with
 * a map from a formatted summary-and-ID label to each URL. Items come from the explorer given to
 * the constructor or, for a menu item, from the history tree or WorkItemDisplayWrapper in its
 * CommandParameter. The flow mirrors CopyIDSummaryBinding; only the text lines differ, holding
 * URLs instead of ID and summary. Errors are traced, not rethrown.
 */
#pragma warning disable 1591

namespace com.ibm.team.workitem.ui.bindings
{

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using com.ibm.team.foundation.ui.util;
    using com.ibm.team.RTC.NET.diagnostic;
    using com.ibm.team.workitem.ui.utils;
    using com.ibm.team.workitem.web.location;
    using com.ibm.team.workitem.rest.dto;
    using com.ibm.team.workitem.ui.commands;
    using com.ibm.team.workitem.ui.explorer;
    using com.ibm.team.workitem.ui.resources;
    using com.ibm.team.workitem.ui.workitemhistory.data;
    using com.ibm.team.workitem.ui.wrappers;
    using com.ibm.team.foundation.core.wrappers;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.common;
    using com.ibm.team.workitem.common.wrapper;
    using System.Windows.Threading;
    using WorkItemHistoryWrapper = com.ibm.team.workitem.ui.wrappers.WorkItemHistoryWrapper;

    /// <summary>
    /// Only the explorer constructor sets control, and a non-null control sends every invocation
    /// through the explorer's selection whatever the sender is.
    /// </summary>
    public class CopyWebURBinding : CommandBinding
    {
        private readonly WorkItemExplorer control;

        public CopyWebURBinding(WorkItemExplorer control)
            : base()
        {
            this.control = control;
            this.Command = WorkItemCommands.CopyWebURL;
            base.Executed += new ExecutedRoutedEventHandler(CmdExecuted_CopyWebURL);
        }
        public CopyWebURBinding()
            : base()
        {
            this.Command = WorkItemCommands.CopyWebURL;
            base.Executed += new ExecutedRoutedEventHandler(CmdExecuted_CopyWebURL);
        }

        public void CmdExecuted_CopyWebURL(
          object sender,
          ExecutedRoutedEventArgs e)
        {
            // Text and map start empty, so an invocation with no explorer and a sender that is not
            // a MenuItem still calls CopyToClipboard with nothing to copy.
            string textString = string.Empty;
            Dictionary<string, System.Uri> urlString = new Dictionary<string, System.Uri>();
            try
            {
                if (control != null)
                {
                    // block 1: get all selected items from the explorer
                    ICollection<WorkItemListViewItem> awis = control.GetSelectedItems();
                    ResourceLocation rl;
                    string id, summary, idAndSummary;
                    // Each selected item adds its URL as one CRLF-terminated line, so three items
                    // give three URL lines, while the label built from summary {0} and ID {1}
                    // becomes the map key; two items with the same label make Add throw and the
                    // catch traces it.
                    foreach (WorkItemListViewItem wi in awis)
                    {
                        rl = com.ibm.team.workitem.ui.utils.WorkItemWebUrl.GetViewWorkItemWebUrl(wi.Id.ToString(), wi.ProjectArea.Parent);
                        id = wi.Id.ToString();
                        summary = System.Web.HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(wi.Summary));
                        idAndSummary = string.Format(WorkItemUIResources.WorkItemCopyIdSummaryText, summary, id);
                        textString += (rl.WebURL + "\r\n");
                        urlString.Add(idAndSummary, rl.WebURL);
                    }
                }
                else if (sender is MenuItem)
                {
                    // block 2: get the selected item from the menu
                    // there are two cases: if there is a asscoiated tree view with that menu item,
                    // then use the tree view; if there is only a item and no tree view associated,
                    // get the handle from the item directly.
                    MenuItem menuItemParameter = sender as MenuItem;
                    TreeView menuParameter = menuItemParameter.CommandParameter as TreeView;
                    if (menuParameter != null)
                    {
                        GetHtmlUrlListForTreeViewItems(menuParameter, out urlString, out textString);
                    }
                    else
                    {
                        WorkItemDisplayWrapper wiWrapper = menuItemParameter.CommandParameter as WorkItemDisplayWrapper;
                        if (wiWrapper == null)
                        {
                            // This early return leaves e.Handled unset for parameters that are
                            // neither a TreeView nor a display wrapper.
                            return;
                        }
                        GetHtmlUrlListForWorkItemDisplayWrapper(wiWrapper, out urlString, out textString);
                    }
                }
                ClipboardUtils.CopyToClipboard(textString, urlString);
            }
            catch (Exception exception)
            {
                RTCTrace.Msg(TraceLevel.Error, WorkItemUIResources.WorkItemExplorer_COPY_WEBURL_WORKITEM_ERROR + exception.Message);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The ID-based URL is resolved first; for the ID -99999 the label becomes the summary
        /// alone and the URL is rebuilt from WorkItemItemID against the same repository.
        /// </summary>
        private void GetHtmlUrlListForWorkItemDisplayWrapper(WorkItemDisplayWrapper wiWrapper, out Dictionary<string, System.Uri> urlString, out string textString)
        {
            ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(wiWrapper.RepositoryURL);
            urlString = new Dictionary<string, System.Uri>();
            textString = null;
            string summary = System.Web.HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(wiWrapper.Summary));
            string id = wiWrapper.WorkItemID.ToString();
            string idAndSummary = string.Format(WorkItemUIResources.WorkItemCopyIdSummaryText, summary, id);
            ResourceLocation rl = com.ibm.team.workitem.ui.utils.WorkItemWebUrl.GetViewWorkItemWebUrl(wiWrapper.WorkItemID.ToString(), repo);
            if (wiWrapper.WorkItemID == -99999)
            {
                idAndSummary = summary;
                rl = com.ibm.team.workitem.ui.utils.WorkItemWebUrl.GetViewWorkItemWebUrlFromItemID(wiWrapper.WorkItemItemID, repo);
            }
            // When no location is found nothing is added, so the map stays empty and textString
            // stays null.
            if (rl != null)
            {
                textString += (rl.WebURL + "\r\n");
                urlString.Add(idAndSummary, rl.WebURL);
            }
        }

        /// <summary>
        /// Only a WIHistoryTreeItem whose Handle is a WorkItemHistoryWrapper gives an entry; the
        /// stored WorkItemLocation is parsed as the URL, and a malformed value throws into the
        /// handler's catch.
        /// </summary>
        private static void GetHtmlUrlListForTreeViewItems(TreeView menuParameter, out Dictionary<string, System.Uri> urlString, out string textString)
        {
            urlString = new Dictionary<string, System.Uri>();
            textString = null;
            WIHistoryTreeItem his = menuParameter.SelectedItem as WIHistoryTreeItem;
            if (his == null)
            {
                return;
            }
            WorkItemHistoryWrapper wrapper = his.Handle as WorkItemHistoryWrapper;
            if (wrapper == null)
            {
                return;
            }
            Uri rl = new Uri(wrapper.WorkItemLocation);
            string id = wrapper.Id.ToString();
            string summary = System.Web.HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(wrapper.Summary));
            string idAndSummary = string.Format(WorkItemUIResources.WorkItemCopyIdSummaryText, summary, id);
            // Appending the Uri uses its string form, so the text line and the map value come from
            // the same parsed location.
            textString += (rl + "\r\n");
            urlString.Add(idAndSummary, rl);
        }
    }
}

#pragma warning restore 1591
