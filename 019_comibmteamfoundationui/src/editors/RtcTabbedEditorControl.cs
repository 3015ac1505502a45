namespace com.ibm.team.foundation.ui.editors
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Forms.Integration;
    using com.ibm.team.RTC.NET.diagnostic;
    using com.ibm.team.foundation.ui.editors;
    using com.ibm.team.foundation.ui.registry;
    using com.ibm.team.foundation.ui.resources;
    using com.ibm.team.foundation.core.wrappers;

    /// <summary>
    /// Interaction logic for RtcTabbedEditorControl.xaml
    /// 
    /// This editor control is a generic editor for most of Jazz templated editors.
    /// </summary>
    public partial class RtcTabbedEditorControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Private class property used when the tabbed page is loaded first time.
        /// </summary>
        private bool isTheFirstTab = true;
        
        /// <summary>
        /// Private class property used to keep track of tab items.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, TabItem> tabs =
            new System.Collections.Generic.Dictionary<string, TabItem>();

        /// <summary>
        /// Private class property used to keep track of tab items' header.
        /// </summary>
        private System.Collections.Generic.List<string> tabHeaders =
            new System.Collections.Generic.List<string>();

       /// <summary>
       /// Private class property used to keep track of whether the DropDown "Save" button has been enabled.
       /// </summary>
        private bool enableSave = false;
        /// <summary>
        /// Public accessor to the "EnableSave" class property. Also notifies UI change events.
        /// </summary>
        public bool EnableSave
        {
            get
            {
                return enableSave;
            }
            set
            {
                enableSave = value;
                this.Notify("EnableSave");
            }
        }

        /// <summary>
        /// Private class property used to keep track of whether the "Item" icon (image).
        /// </summary>
        private Uri itemIcon = null;
        /// <summary>
        /// Public accessor to the "ItemIcon" class property. Also notifies UI change events.
        /// </summary>
        public Uri ItemIcon
        {
            get
            {
                return itemIcon;
            }
            set
            {
                itemIcon = value;
                // A non-null icon also becomes the image that Done() restores, and it hides the
                // progress animation. Assigning null does neither, so InProgress shows the
                // animation itself.
                if (itemIcon != null)
                {
                    image = itemIcon;
                    _Animated_Image.Hide();
                }
                this.Notify("ItemIcon");
            }
        }

        /// <summary>
        /// Private class property used to keep track of whether the "progress" icon (image).
        /// </summary>
        private Uri progressIcon = null;
        
        /// <summary>
        /// Public accessor to the "ProgressIcon" class property. Also notifies UI change events.
        /// </summary>
        public Uri ProgressIcon
        {
            get
            {
                return progressIcon;
            }
            set
            {
                progressIcon = value;
                this.Notify("ProgressIcon");
            }
        }

        /// <summary>
        /// Private class property used to store the default item image shown when no progress is indicated.
        /// </summary>
        private Uri image = null;
        /// <summary>
        /// Private class property used to keep track of whether the DropDown "Edit Header" value.
        /// </summary>
        private string editHeader = null;

        /// <summary>
        /// Public accessor to the "EditHeader" class property. Also notifies UI change events.
        /// </summary>
        public string EditHeader
        {
            get
            {
                return editHeader;
            }
            set
            {
                editHeader = value;
                this.Notify("EditHeader");
            }
        }

        /// <summary>
        /// Private class property used to keep a reference for the generic page controller.
        /// It is public accessible.
        /// </summary>
        public RtcEditViewController Controller { get; private set; }

        /// <summary>
        /// Public class property point back to the parent DTO editor window pane.
        /// </summary>
        public RtcEditorPane ParentWindowPane { get; set; }

        /// <summary>
        /// Public read-only accessor for the hosting element host (WindowsFormHost type).
        /// </summary>
        public System.Windows.Forms.IWin32Window ParentWindow
        {
            get
            {
                return host;
            }
        }

        /// <summary>
        /// Private class property used to host the generic editor control in a DTO editor window pane.
        /// </summary>
        private readonly ElementHost host;

        /// <summary>
        /// Private class property object used to keep a reference for the parent DependencyObject.
        /// It is a read-write property.
        /// Its main use is to pass along to the generic Right-Click context menu registry.
        /// </summary>
        private DependencyObject Parent { get; set; }

        /// <summary>
        /// Private class property used to flag whether the editor content is changed.
        /// </summary>
        private bool dirty = false;
        /// <summary>
        /// Public accessor to the "dirty" flag. Also updates the UI to enable or disable the Save button.
        /// </summary>
        public bool Dirty
        {
            get
            {
                return dirty;
            }
            set
            {
                dirty = value;
                // Setting Dirty to true calls Controller, so it must not happen before Initialize
                // has set the controller. A clean editor always disables Save. A dirty one enables
                // Save only when the mandatory fields are filled.
                if (!dirty)
                    EnableSave = dirty;
                else
                    EnableSave = Controller.CheckMandatoryFields();
            }
        }

        /// <summary>
        /// Class constructor. The editor starts with unchanged content.
        /// </summary>
        public RtcTabbedEditorControl()
        {
            Dirty = false;
        }

        /// <summary>
        /// A internal method to initialize the editor's generic services, including the UI control,
        /// the default controller connections, the parent used by the context menu registry
        /// and the default title and icon.
        /// </summary>
        internal void Initialize(string header, Uri image, RtcEditViewController controller, DependencyObject parent)
        {
            // Bindings in the XAML for ItemIcon, EditHeader and EnableSave resolve against this
            // control, so the data context is set before the component loads.
            this.DataContext = this;
            this.InitializeComponent();
    
            this.Dirty = false;
            this.EditHeader = header;
            // The image is kept aside because ItemIcon is null here. The progress animation shows
            // until Done() makes the image visible.
            this.image = image;
            this.ItemIcon = null;
            this.ProgressIcon = UiUtilsImageCollection.GetImageUri("progress.gif");
            _Animated_Image.Show();
            
            this.Controller = controller;
            // Edits reported by the controller mark the editor dirty. That re-checks mandatory
            // fields and may enable Save.
            this.Controller.PageDirtyEvent += new EventHandler<EventArgs>(controller_PageDirtyEvent);
            this._Info_Control.Controller = this.Controller;
            this.Parent = parent;
        }

        /// <summary>
        /// Changes the icon in the tab windows to a progress indicator.
        /// </summary>
        internal void InProgress()
        {
            this.ItemIcon = null;
            this.ProgressIcon = UiUtilsImageCollection.GetImageUri("progress.gif");
            _Animated_Image.Show();
        }

        /// <summary>
        /// Changes the icon from progress indicator to default image.
        /// </summary>
        internal void Done()
        {
            // If the stored image is null, the ItemIcon setter skips the hide, so the progress
            // animation stays visible.
            this.ItemIcon = image;
        }
        
        internal string DocumentId { get; set; }

        /// <summary>
        /// An event handler for page dirty resulted from page controller.
        /// </summary>
        private void controller_PageDirtyEvent(object sender, EventArgs e)
        {
            Dirty = true;
        }

        /// <summary>
        /// Add a custom button panel to the tab editing window.
        /// </summary>
        public void AddCustomButtonPanel(UserControl buttonPanel)
        {
            this.CustomButtonPanel.Children.Add(buttonPanel);
            this.CustomButtonPanelSeparator.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Add a control panel dynamically.
        /// </summary>
        public void AddCustomContorlPanel(UserControl controlPanel)
        {
            this.CustomContorlPanel.Children.Add(controlPanel);
        }

        /// <summary>
        /// Public class implementation used to add an arbitrary tab item to the main tabbed panel control.
        /// The tab page is represented by TabItem object.
        /// </summary>
        public void AddTab(string caption, FrameworkElement tabPage)
        {
            TabItem item = new TabItem();
            DockPanel itemPage = new DockPanel();
            item.Content = itemPage;
            item.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            item.VerticalContentAlignment = VerticalAlignment.Stretch;
            item.Header = caption;
            itemPage.LastChildFill = true;
            itemPage.Children.Add(tabPage);
            itemPage.HorizontalAlignment = HorizontalAlignment.Stretch;
            itemPage.VerticalAlignment = VerticalAlignment.Stretch;
            _Tabbed_Doc.Items.Add(item);
            tabHeaders.Add(caption);
            // The caption is the lookup key, so each caption must be unique. Dictionary.Add throws
            // ArgumentException on a repeat.
            tabs.Add(caption, item);
            // Only the first tab ever added gets focus, because ClearTabs does not reset this
            // flag.
            if (isTheFirstTab)
            {
                isTheFirstTab = false;
                item.Focus();
            }
        }

        /// <summary>
        /// Clear all tabs.
        /// </summary>
        public void ClearTabs()
        {
            _Tabbed_Doc.Items.Clear();
            _Custom_Info_Panel.Children.Clear();
            tabs.Clear();
        }

        /// <summary>
        /// Reset the caption and icon of the editor, mark it as changed and clear all tabs.
        /// </summary>
        public void ResetLayout(string header, Uri image)
        {
            // This marks the editor dirty, so Controller must already be set.
            this.Dirty = true;
            this.EditHeader = header;
            this.image = image;
            this.ItemIcon = image;
            this.ClearTabs();
        }

        /// <summary>
        /// Get handle of an UI element representing a tab.
        /// </summary>
        public UIElement GetTabElement(string caption)
        {
            if (tabs.ContainsKey(caption))
            {
                TabItem item = tabs[caption];
                return item.Content as UIElement;
            }
            return null;
        }

        /// <summary>
        /// Get the tab item with the given caption.
        /// </summary>
        public TabItem GetTabItem(string caption)
        {
            if (tabs.ContainsKey(caption))
            {
                TabItem item = tabs[caption];
                return item;
            }
            return null;
        }

        /// <summary>
        /// Add a default information tab at the top of editing window.
        /// The default DTO information panel is loaded with basic information such as the item name and the item type.
        /// </summary>
        public TabbedEditorDefaultCaption AddDefaultInfoPanel(string label, string name)
        {
            this._Info_Control.JustLoaded = true; 
            this._Info_Control.ItemLabel = label;
            this._Info_Control.ItemName = name;
            this._Info_Panel.Visibility = Visibility.Visible;
            return this._Info_Control;
        }

        /// <summary>
        /// Update the default editor window caption panel.
        /// </summary>
        public void UpdateDefaultInfoPanel(string name)
        {
            this._Info_Control.ItemName = name;
        }
        
        /// <summary>
        /// Add a user control to display additional information about the item being edited.
        /// </summary>
        public void AddCustomInfoPanel(UserControl customInfo)
        {
            // A custom info panel replaces the default one. Each call stacks another control at
            // the top, and LastChildFill is false, so none of them stretches.
            this._Info_Panel.Visibility = Visibility.Collapsed;
            this._Custom_Info_Panel.Visibility = Visibility.Visible;
            this._Custom_Info_Panel.Children.Add(customInfo);
            customInfo.SetValue(DockPanel.DockProperty, Dock.Top);
        }

        /// <summary>
        /// Click event handler for the generic implementation of the "Refresh" toolbar button.
        /// </summary>
        private void OnClickRefreshButton(object sender, RoutedEventArgs e)
        {
            if (Dirty)
            {
                // Cancel is the default answer, and anything but OK keeps the unsaved edits and
                // skips the refresh.
                MessageBoxResult res = MessageDialog.OkCancel(this.Parent, 
                    UiUtilsResources.Discard_Changes_Title,
                    UiUtilsResources.Discard_Changes_Message,
                    System.Drawing.SystemIcons.Warning,
                    MessageBoxResult.Cancel);
                if (res != MessageBoxResult.OK)
                    return;
            }

            // The refresh button stays disabled after this, until EnableRefreshButton(true) is
            // called.
            this.EnableRefreshButton(false);
            Controller.Refresh();
            // Clearing Dirty after the refresh also disables Save.
            Dirty = false;
        }

        /// <summary>
        /// Enable/Disable the refresh button
        /// </summary>
        /// <param name="enable"></param>
        public void EnableRefreshButton(bool enable)
        {
            this._Button_Refresh.IsEnabled = enable;
        }

        /// <summary>
        /// Click event handler for the generic implementation of the "Save" toolbar button.
        /// </summary>
        private void OnClickSaveButton(object sender, RoutedEventArgs e)
        {  
            Controller.Save();
        }

        /// <summary>
        /// An event handler for UI notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Internal method to notify UI.
        /// </summary>
        protected void Notify(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Close the editor window pane. The event handler implements the controller close method.
        /// </summary>
        internal void Close()
        {
            Controller.Close();
        }
        
        /// <summary>
        /// Allow contribution of context item and menu items associated with the DTO wrapper data
        /// when context menu event is triggered.
        /// </summary>
        public void SetMenuContributionsFromWrapper(Wrapper wrapper)
        {
            List<Wrapper> list = new List<Wrapper>();
            list.Add(wrapper);
            // A single wrapper becomes a one-item selection, with Parent as its source, for the
            // context menu registry.
            ContextMenuHelper.ContributeItemsToMenuItem(Selection.Create<Wrapper>(Parent, list), _Main_MenuItem);
        }
    }
}
