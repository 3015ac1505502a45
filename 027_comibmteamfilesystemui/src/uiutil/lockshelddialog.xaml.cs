/*
 * Shows a modal dialog about held locks, or, when toRelease is true, asks whether to release them
 * and offers Yes and No instead of OK. The constructor flattens the StreamLockReportDTO array into
 * per-contributor sets of lock keys. Each key joins the file, component and stream item IDs. It
 * then resolves contributor names and lock details through LockedResourcesCache into an
 * ObservableCollection bound to the tree view. The lock list starts collapsed, and two detail
 * buttons swap places to show or hide it. ShowLocksHeldDialog returns the button that was pressed,
 * or Cancel when the dialog closes any other way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.filesystem.ui.resources;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using com.ibm.team.filesystem.client.registry;
using System.Collections.Generic;

namespace com.ibm.team.filesystem.ui.uiutil
{
    public partial class LocksHeldDialog : com.ibm.team.foundation.ui.dialogs.RTCWindow
    {

        public LocksHeldDialog(DependencyObject parent, com.ibm.team.filesystem.rest.client.locks.StreamLockReportDTO[] locks, bool toRelease)
        {
            // InitializeComponent must run first, because every step below uses the named XAML
            // elements.
            this.InitializeComponent();
            com.ibm.team.foundation.ui.wpf.WPFUtil.ParentToWin32Window(parent, this);
            System.Drawing.Icon icon = System.Drawing.SystemIcons.Warning;
            // With toRelease false, only the warning icon is chosen here; texts and buttons keep
            // their XAML settings.
            if (toRelease)
            {
                TextBlock_Message.Text = FilesystemUIResources.LocksHeldDialog_ReleaseLockMessage;
                TextBlock_DetailsMessage.Text = FilesystemUIResources.LocksToReleaseLabel;
                Button_OK.Visibility = Visibility.Collapsed;
                Button_Yes.Visibility = Visibility.Visible;
                Button_No.Visibility = Visibility.Visible;
                icon = System.Drawing.SystemIcons.Question;
            }
            // The icon handle is converted to a WPF BitmapSource, and the image element is sized
            // to that bitmap's own dimensions.
            BitmapSource source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            Image_Message.Width = source.Width;
            Image_Message.Height = source.Height;
            Image_Message.Source = source;
            // The field must be assigned before InitialiseLockDicntionary runs, because that
            // method reads it.
            this.locks = locks;
            this.InitialiseLockDicntionary();
            // The details start hidden. Details1 expands the list and Details2 collapses it, and
            // only one of the two is visible at a time.
            Button_Details1.Visibility = Visibility.Visible;
            Button_Details2.Visibility = Visibility.Collapsed;
            StackPanel_Locks.Visibility = Visibility.Collapsed;
        }

        public void SetDialogContent(FrameworkElement extraContent)
        {
            // The extra content gets a 10-unit top and bottom margin. It is placed in grid row 2
            // and spans columns 1 and 2.
            Thickness margin = new Thickness(0, 10, 0, 10);
            extraContent.Margin = margin;
            LayoutRoot.Children.Add(extraContent);
            Grid.SetRow(extraContent, 2);
            Grid.SetColumn(extraContent, 1);
            Grid.SetColumnSpan(extraContent, 2);
        }

        public MessageBoxResult ShowLocksHeldDialog()
        {
            // The return value of ShowModalDialog is ignored. The choice comes from dialogResult,
            // which the button handlers set.
            com.ibm.team.foundation.ui.wpf.WPFUtil.ShowModalDialog(this);
            return dialogResult;
        }

        private void OnClick_Button_OK(object sender, RoutedEventArgs e)
        {
            dialogResult = MessageBoxResult.OK;
            // All three buttons set DialogResult to true, which ends the modal dialog. Callers
            // tell Yes from No only through ShowLocksHeldDialog's return value.
            DialogResult = true;
        }

        private void OnClick_Button_Yes(object sender, RoutedEventArgs e)
        {
            dialogResult = MessageBoxResult.Yes;
            DialogResult = true;
        }

        private void OnClick_Button_No(object sender, RoutedEventArgs e)
        {
            dialogResult = MessageBoxResult.No;
            DialogResult = true;
        }

        public class LockData
        {
            public string FileName { get; set; }
            public string ComponentName { get; set; }
            public string StreamName { get; set; }

            public LockData(string fileName, string componentName, string streamName)
            { 
                FileName = fileName;
                ComponentName = componentName;
                StreamName = streamName;
            }

            public string Decorator { get {
                // Formats the stream and component names into the resource pattern, with
                // StreamName as argument 0 and ComponentName as argument 1.
                return String.Format(FilesystemUIResources.LocksWereHeld_Decorator, StreamName, ComponentName);
            } }
        }
        public class ContributorData
        {
            public string ContributorName { get; set; }
            public System.Collections.ObjectModel.ObservableCollection<LockData> Locks { get; set; }
            public ContributorData(string contributorName)
            {
                ContributorName = contributorName;
                Locks = new System.Collections.ObjectModel.ObservableCollection<LockData>();
            }
        }

        private void InitialiseLockDicntionary(){
            // The dictionary is rebuilt from scratch. A null locks array leaves it empty, and
            // Contributors then stays empty too.
            Contributor2LockKeys = new Dictionary<String, HashSet<string>>();
            if (locks != null){
                foreach(com.ibm.team.filesystem.rest.client.locks.StreamLockReportDTO lock_item in locks){
                    string streamItemId = lock_item.StreamItemId;
                    // A null collection at the component or versionable level is skipped, so
                    // partial reports still add whatever locks they do contain.
                    if (lock_item.ComponentLockReports != null){ 
                        foreach (com.ibm.team.filesystem.rest.client.locks.ComponentLockReportDTO componentlockreport in lock_item.ComponentLockReports){
                            String componentItemId = componentlockreport.ComponentItemId;
                            if (componentlockreport.VersionableLocks != null){ 
                                foreach (com.ibm.team.filesystem.rest.client.locks.VersionableLockDTO versionablelock in componentlockreport.VersionableLocks){
                                    String fileItemId = versionablelock.VersionableItemId;
                                    String contributorItemId = versionablelock.ContributorItemId;
                                    AddIntoContributor2LockKeys(contributorItemId, fileItemId, componentItemId, streamItemId);
                                }
                            }
                        }
                    }
                }
            }
            Contributors = new System.Collections.ObjectModel.ObservableCollection<ContributorData>();
            foreach (KeyValuePair<String, HashSet<string>> pair in Contributor2LockKeys)
            {
                LockedResourcesCache cache = LockedResourcesCache.Instance;
                // Contributor names come from the shared cache, keyed by contributor item ID.
                string n = cache.GetContributorName(pair.Key);
                ContributorData rootItem = new ContributorData(n);
                rootItem.Locks = new System.Collections.ObjectModel.ObservableCollection<LockData>();
                foreach (String itemkey in pair.Value)
                {
                    // Each lookup uses the concatenated key. Keys missing from the cache are
                    // dropped, but the contributor node is still added, even when it ends up with
                    // no locks.
                    LockedResourcesCache.LockedResourcesInfo item = cache.GetTeamLockInfo(itemkey);
                    if (item != null)
                    {
                        LockData data = new LockData(item.FileName, item.ComponentName, item.StreamName);
                        rootItem.Locks.Add(data);
                    }
                }
                Contributors.Add(rootItem);
            }
            // The tree view binds to this collection, so it must be built before the dialog is
            // shown.
            TreeView_Locks.DataContext = Contributors;
        }

        private void OnClick_Button_Details1(object sender, RoutedEventArgs e)
        {
            Button_Details1.Visibility = Visibility.Collapsed;
            Button_Details2.Visibility = Visibility.Visible;
            StackPanel_Locks.Visibility = Visibility.Visible;
        }

        private void AddIntoContributor2LockKeys(String contributorId, String fileId, String componentId, String streamId)
        {
            HashSet<String> set = null;
            if (!Contributor2LockKeys.TryGetValue(contributorId, out set))
            {
                set = new HashSet<String>();
                // The key is a plain concatenation; file "F1", component "C2" and stream "S3" give
                // "F1C2S3". A lock reported twice is stored once, because the key goes into a set.
                set.Add(fileId + componentId + streamId);
                Contributor2LockKeys[contributorId] = set;
            }
            else
            {
                set.Add(fileId + componentId + streamId);
            }
        }

        private void OnClick_Button_Details2(object sender, RoutedEventArgs e)
        {
            Button_Details1.Visibility = Visibility.Visible;
            Button_Details2.Visibility = Visibility.Collapsed;
            StackPanel_Locks.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Cancel is the default, so closing the window without pressing a button reports Cancel.
        /// </summary>
        private MessageBoxResult dialogResult = MessageBoxResult.Cancel;
        private com.ibm.team.filesystem.rest.client.locks.StreamLockReportDTO[] locks;

        /// <summary>
        /// Maps contributor item IDs to their sets of concatenated lock keys.
        /// </summary>
        private Dictionary<String, HashSet<String>> Contributor2LockKeys;
        public System.Collections.ObjectModel.ObservableCollection<ContributorData>  Contributors;
    }
}
