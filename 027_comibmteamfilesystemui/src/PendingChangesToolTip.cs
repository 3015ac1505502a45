/*
 * Builds hover tooltips for icons in the pending changes tree. OnToolTipOpening finds the TreeItem
 * behind the hovered Image, turns its handle into a sync id, and assigns the tooltip that
 * CreateToolTip builds. CreateToolTip asks the filesystem daemon's REST client, bound to the
 * current copy file area, for that id's description. It lays each description item out as an
 * optional bold category followed by its wrapped value.
 */
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.service.rest;
using com.ibm.team.repository.client.internalimpl;
using System.Diagnostics;
using com.ibm.team.repository.common;

namespace com.ibm.team.filesystem.ui {
    public class PendingChangesToolTip {

        public static void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "Executing PendingChangesToolTip.OnToolTipOpening()...");
            // Only Image senders are handled. The cast of TemplatedParent to ContentPresenter
            // throws InvalidCastException if the image sits under any other templated parent.
            if (sender is Image)
            {
                Image element = (Image)sender;
                object content = ((ContentPresenter)element.TemplatedParent).Content;
                if (content is TreeItem)
                {
                    object handle = ((TreeItem)content).Handle;
                    int id = TreeItemsUtil.GetId(handle);
                    // The tooltip is rebuilt each time it opens, so it reflects the current sync
                    // state. When CreateToolTip returns null, the element gets no tooltip.
                    element.ToolTip = CreateToolTip(id);
                    // 60000 ms keeps the tooltip open for one minute.
                    ToolTipService.SetShowDuration(element, 60000);
                }
            }
        }

        // Given an id, retrieve the description from the sync tree, then make a tooltip
        public static ToolTip CreateToolTip(int id)
        {
            // Id 0 is treated as having no sync entry, so the method returns without calling the
            // service.
            if (id == 0)
            {
                return null;
            }
            // Get the client
            string copyFileArea = SyncCache.Instance.GetCopyFileArea();
            IFilesystemDaemonRestService client = FSServiceInterfaceManager.DefaultInstance.GetFilesystemRestClient(copyFileArea, null);
            // Pass over the parm
            ParmsSyncDescription parms = new ParmsSyncDescription();
            parms.id = id;
            DescriptionSyncDTO folderDescription = client.getSyncDescription(parms, null);
            // A missing description, or one with no item array, yields no tooltip. An empty array
            // still produces a tooltip with an empty panel.
            if (folderDescription == null || folderDescription.Items == null)
            {
                return null;
            }
            ToolTip newTip = new ToolTip();
            // The width is 250 device-independent pixels. Each row's WrapPanel gets this as both
            // width and maximum width, so long values wrap inside the tip instead of widening it.
            newTip.Width = 250;
            StackPanel allStuffPanel = new StackPanel();
            foreach (DescriptionItemSyncDTO desc in folderDescription.Items)
            {
                WrapPanel wPanel = new WrapPanel();
                wPanel.Width = newTip.Width;
                wPanel.Orientation = Orientation.Horizontal;
                wPanel.MaxWidth = newTip.Width;
                if (desc.Category != null)  // Occurs in most things
                {
                    TextBox categoryTB = new TextBox();
                    // With no border and a transparent background, the TextBox reads as a plain
                    // label inside the tooltip.
                    categoryTB.BorderThickness = new Thickness(0);
                    categoryTB.FontWeight = FontWeights.Bold;
                    categoryTB.Background = Brushes.Transparent;
                    categoryTB.Text = desc.Category;
                    wPanel.Children.Add(categoryTB);
                }
                TextBox valueTB = new TextBox();
                valueTB.BorderThickness = new Thickness(0);
                valueTB.Background = Brushes.Transparent;
                valueTB.Text = desc.Value;
                // Only the value wraps. The category TextBox keeps its text on one line.
                valueTB.TextWrapping = TextWrapping.Wrap;
                wPanel.Children.Add(valueTB);
                allStuffPanel.Children.Add(wPanel);
            }
            newTip.Content = allStuffPanel;
            return newTip;
        }

    }
}
