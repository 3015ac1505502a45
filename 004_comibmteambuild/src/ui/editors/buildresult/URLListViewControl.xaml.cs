/*
 * Shows URL items as hyperlinks in a list view, with a context menu filled from the UI registry.
 * Initialize copies the items into the public UrlItems collection, which is the view's source, so
 * callers can append entries afterwards. A click either runs the item's own handler or opens the
 * link's URI as an artifact.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using System.Windows.Threading;

using com.ibm.team.build.data;
using com.ibm.team.RTC.NET.diagnostic;

using UIRegistry = com.ibm.team.foundation.ui.registry;
using ProcessUIUtils = com.ibm.team.process.ui.utils;


namespace com.ibm.team.build.ui.editors.buildresult
{
    public partial class URLListViewControl : UserControl
    {
        #region Fields
        /// <summary>
        /// Observable, so items added or removed after binding show up in the list view without
        /// rebinding.
        /// </summary>
        public ObservableCollection<URLItem> UrlItems = new ObservableCollection<URLItem>();
        #endregion

        public URLListViewControl()
            : base()
        {
            InitializeComponent();
        }

        #region Methods

        public void Initialize(List<URLItem> items)
        {
            // clear, just incase we have multiple initialize calls
            UrlItems.Clear();

            foreach (URLItem item in items)
            {
                // Each entry is copied into a new URLItem, so the control holds its own objects
                // rather than the caller's.
                UrlItems.Add(new URLItem(item.Name, item.URL, item.Handler, item.Type));
            }

            URLListView.ItemsSource = UrlItems;
        }

        public void Clear()
        {
            UrlItems.Clear();
            // Reassigning binds the view to UrlItems even if Initialize was never called.
            URLListView.ItemsSource = UrlItems;
        }

        #endregion
        #region Events
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            FrameworkElement frameWork = sender as FrameworkElement;
            if (frameWork == null)
                return;

            ContextMenu menu = frameWork.ContextMenu;
            // A menu is created on first opening when the element has none, so registry
            // contributors have a menu to fill.
            if (menu == null)
            {
                menu = new ContextMenu();
                frameWork.ContextMenu = menu;
            }

            // get all selected items which are URLItems
            List<URLItem> selectedItems = new List<URLItem>();
            foreach (Object selectedItem in URLListView.SelectedItems)
            {
                URLItem urlItem = selectedItem as URLItem;
                if (urlItem != null)
                    selectedItems.Add(urlItem);
            }

            // Only URLItems reach the selection; other selected objects are dropped, and an empty
            // list is passed when none qualify.
            UIRegistry::Selection selection = UIRegistry::Selection.Create(this, selectedItems);

            UIRegistry::ContextMenuHelper.ContributeItemsToContextMenu(selection, menu);
        }
        #endregion

        #region Handler Methods
        private void OnURLClicked(object sender, RoutedEventArgs e)
        {
            // nothing to do with no eventual source
            if (e.Source == null)
                return;
            try
            {
                Hyperlink hyperlink = e.Source as Hyperlink;

                if (hyperlink.Tag != null)
                {
                    URLItem item = hyperlink.Tag as URLItem;
                    // A handler takes precedence: it is called with null and navigation is
                    // skipped.
                    if (item.Handler != null)
                    {
                        item.Handler(null);
                        return;
                    }
                }
                if (hyperlink.NavigateUri == null || String.IsNullOrEmpty(hyperlink.NavigateUri.AbsoluteUri))
                    return;

                //
                // open the url
                //
                ProcessUIUtils::OpenArtifactUtil.OpenArtifact(null, hyperlink.NavigateUri.AbsoluteUri);
            }
            catch (Exception exp)
            {
                // Exceptions are traced and not rethrown.
                RTCTrace.Exception(exp);
            }
        }

        #endregion
    }
}
