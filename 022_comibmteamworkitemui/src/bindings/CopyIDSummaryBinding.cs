/*
 * Copies the ID and summary of chosen work items to the clipboard, both as plain lines and as
 * linked entries. The executed handler gathers items from one of three places: the explorer given
 * to the constructor, a history tree passed as a menu item's CommandParameter, or a
 * WorkItemDisplayWrapper in that parameter. For each item it appends an ID-and-summary line to the
 * text and maps a formatted label to the item's web URL, then passes both to ClipboardUtils. Any
 * exception is traced rather than rethrown.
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
    using com.ibm.team.foundation.core.wrappers;
    using com.ibm.team.foundation.ui.util;
    using com.ibm.team.RTC.NET.diagnostic;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.common;
    using com.ibm.team.repository.common.transport;
    using com.ibm.team.repository.common.util;
    using com.ibm.team.workitem.ui.utils;
    using com.ibm.team.workitem.web.location;
    using com.ibm.team.workitem.common.wrapper;
    using com.ibm.team.workitem.rest;
    using com.ibm.team.workitem.rest.dto;
    using com.ibm.team.workitem.ui.commands;
    using com.ibm.team.workitem.ui.explorer;
    using com.ibm.team.workitem.ui.resources;
    using com.ibm.team.workitem.ui.workitemhistory.data;
    using com.ibm.team.workitem.ui.wrappers;
    using System.Windows.Threading;
    using WorkItemHistoryWrapper = com.ibm.team.workitem.ui.wrappers.WorkItemHistoryWrapper;

    /// <summary>
    /// Both constructors bind the same command and handler; only the explorer overload sets
    /// control, and that decides which branch the handler takes.
    /// </summary>
    public class CopyIDSummaryBinding : CommandBinding
    {
        private readonly WorkItemExplorer control;

        public CopyIDSummaryBinding(WorkItemExplorer control)
            : base()
        {
            this.control = control;
            this.Command = WorkItemCommands.CopyIDSummary;
            base.Executed += new ExecutedRoutedEventHandler(CmdExecuted_CopyIDSummay);
        }

        public CopyIDSummaryBinding()
            : base()
        {
            this.Command = WorkItemCommands.CopyIDSummary;
            base.Executed += new ExecutedRoutedEventHandler(CmdExecuted_CopyIDSummay);
        }

        public void CmdExecuted_CopyIDSummay(
          object sender,
          ExecutedRoutedEventArgs e)
        {
            // Text and map start empty, so an invocation with no explorer and a sender that is not
            // a MenuItem still reaches CopyToClipboard with an empty string and an empty map.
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
                    // Each item adds one text line, e.g. ID 42 with summary "A &amp; B" gives
                    // "42", the colon resource and "A & B" followed by CRLF, while the map key
                    // puts the decoded summary in slot {0} and the ID in slot {1} of the copy text
                    // resource.
                    foreach (WorkItemListViewItem wi in awis)
                    {
                        rl = com.ibm.team.workitem.ui.utils.WorkItemWebUrl.GetViewWorkItemWebUrl(wi.Id.ToString(), wi.ProjectArea.Parent);
                        id = wi.Id.ToString();
                        // Summaries may carry HTML. The markup is converted to text first, and
                        // then entities such as &amp; are decoded.
                        summary = System.Web.HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(wi.Summary));
                        idAndSummary = id + WorkItemUIResources.COLON + summary;
                        textString += (idAndSummary + "\r\n");
                        idAndSummary = string.Format(WorkItemUIResources.WorkItemCopyIdSummaryText, summary, id);
                        // Dictionary.Add throws when two items format to the same label; the catch
                        // below then traces the error and nothing is copied.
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
                        // Each helper assigns both out values anew, so the empty defaults above
                        // are discarded for menu invocations.
                        GetHtmlUrlListForTreeViewItems(menuParameter, out urlString, out textString);
                    }
                    else
                    {
                        WorkItemDisplayWrapper wiWrapper = menuItemParameter.CommandParameter as WorkItemDisplayWrapper;
                        if (wiWrapper == null)
                        {
                            // Returning here skips setting e.Handled, so the command stays
                            // unhandled when the parameter is neither a tree nor a display
                            // wrapper.
                            return;
                        }
                        GetHtmlUrlListForWorkItemDisplayWrapper(wiWrapper, out urlString, out textString);
                    }
                }
                ClipboardUtils.CopyToClipboard(textString, urlString);
            }
            catch (Exception exception)
            {
                // Failures from URL lookup, summary conversion or the clipboard end up here; the
                // message is traced and e.Handled is still set below.
                RTCTrace.Msg(TraceLevel.Error, WorkItemUIResources.WorkItemExplorer_COPY_ID_SUMMARY_WORKITEM_ERROR + exception.Message);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The repository is looked up from the wrapper's URL and used for the web link; textString
        /// starts as null, and appending to it gives just the new line.
        /// </summary>
        private void GetHtmlUrlListForWorkItemDisplayWrapper(WorkItemDisplayWrapper wiWrapper, out Dictionary<string, System.Uri> urlString, out string textString)
        {
            ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(wiWrapper.RepositoryURL);
            urlString = new Dictionary<string, System.Uri>();
            textString = null;
            ResourceLocation rl = com.ibm.team.workitem.ui.utils.WorkItemWebUrl.GetViewWorkItemWebUrl(wiWrapper.WorkItemID.ToString(), repo);
            string id = wiWrapper.WorkItemID.ToString();
            string summary = System.Web.HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(wiWrapper.Summary));
            string idAndSummary = id + WorkItemUIResources.COLON + summary;
            // For the ID -99999 the entry drops the ID: the text line and the map key are the
            // summary alone, and the URL is built from WorkItemItemID instead of the numeric ID.
            if (wiWrapper.WorkItemID == -99999)
            {
                idAndSummary = summary;
                textString += (idAndSummary + "\r\n");
                rl = com.ibm.team.workitem.ui.utils.WorkItemWebUrl.GetViewWorkItemWebUrlFromItemID(wiWrapper.WorkItemItemID, repo);
            }
            else
            {
                textString += (idAndSummary + "\r\n");
                idAndSummary = string.Format(WorkItemUIResources.WorkItemCopyIdSummaryText, summary, id);
            }
            urlString.Add(idAndSummary, rl.WebURL);
        }

        /// <summary>
        /// Only a WIHistoryTreeItem selection whose Handle is a WorkItemHistoryWrapper yields an
        /// entry; otherwise the map stays empty and textString stays null.
        /// </summary>
        private void GetHtmlUrlListForTreeViewItems(TreeView menuParameter, out Dictionary<string, System.Uri> urlString, out string textString)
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
            // The link is taken as stored in WorkItemLocation rather than rebuilt; a malformed
            // string makes the Uri constructor throw, which the handler's catch traces.
            Uri rl = new Uri(wrapper.WorkItemLocation);
            string id = wrapper.Id.ToString();
            string summary = System.Web.HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(wrapper.Summary));
            string idAndSummary = id + WorkItemUIResources.COLON + summary;
            textString += (idAndSummary + "\r\n");
            idAndSummary = string.Format(WorkItemUIResources.WorkItemCopyIdSummaryText, summary, id);
            urlString.Add(idAndSummary, rl);
        }
    }
}

#pragma warning restore 1591
