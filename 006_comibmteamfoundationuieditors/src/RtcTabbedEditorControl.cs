/*
 * Hosts a tabbed editor page. The hosting window calls Initialize after construction: it loads the
 * XAML, makes the control its own DataContext, shows a progress animation and subscribes to the
 * controller's PageDirtyEvent. Tabs are registered by caption in a dictionary, so later calls can
 * find, hide or show them by that caption. Dirty changes, whether from the controller event,
 * ResetLayout or a refresh, recompute EnableSave, and PropertyChanged lets data-bound elements
 * follow it. The Refresh and Save buttons hand off to the controller, and InProgress and Done
 * switch between the progress animation and the stored item icon.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.IO;

using com.ibm.team.foundation.ui.resources;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.wrappers;

using Microsoft.VisualStudio.Shell;
using System.Windows.Forms.Integration;

namespace com.ibm.team.foundation.ui.editors {

    /// <summary> The part of the RtcTabbedPageControl hosted in the VSWindowPane. Can be used directly by derived windows.
    ///
    /// This control is experimental, not necessarily complete, and subject to change.
    /// </summary>
    public partial class RtcTabbedEditorControl : UserControl, INotifyPropertyChanged {

        /// <summary>
        /// Set false once the first added tab has taken focus, so later AddTab calls leave focus
        /// where it is.
        /// </summary>
        private bool isTheFirstTab = true;

        private string documentId;
        internal string DocumentId
        {
            get { return documentId; }
            set { documentId = value; }
        }

        #region IPropertyChanged Support

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        protected void Notify( string propName )
        {
            if(PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion

        #region New Constructors, Destructors, etc

        /// <summary>
        /// Controller is still null here, but the false branch of the Dirty setter never touches
        /// Controller, so this assignment works before Initialize.
        /// </summary>
        public RtcTabbedEditorControl() {
            Dirty = false;
        }

        #endregion

        // This section contains most of the methods exposed as part of the UserControls public API
        #region Public API

        public void SetMenuContributionsFromWrapper( Wrapper wrapper ) {
            // Wraps the single wrapper in a one-item list so a Selection can be built around
            // Parent, which is only assigned in Initialize.
            System.Collections.Generic.List<Wrapper> selectedWrappers =
                new System.Collections.Generic.List<Wrapper>();
            selectedWrappers.Add( wrapper );
            ContextMenuHelper.ContributeItemsToMenuItem( Selection.Create<Wrapper>( Parent, selectedWrappers ), _Main_MenuItem );
        }

        internal void SetToolBarVisibility(bool isVisibletrue)
        {
            // Collapsed, unlike Hidden, also frees the toolbar's layout space.
            if (true == isVisibletrue)
            {
                _EditorControlToolBar.Visibility = Visibility.Visible;
            }
            else
            {
                _EditorControlToolBar.Visibility = Visibility.Collapsed;
            }
        }
        

        // Add a button panel to the button panel. The Button panel is
        // placed on the right hand size of the Panel.
        public void AddCustomButtonPanel( UserControl buttonPanel ) {
            CustomButtonPanel.Children.Add( buttonPanel );
            // Once any button panel is added the separator becomes visible, and nothing here hides
            // it again.
            CustomButtonPanelSeparator.Visibility = Visibility.Visible;
        }

        // Add a panel to the custom control panel of the editor.
        public void AddCustomContorlPanel( UserControl controlPanel ) {
            CustomContorlPanel.Children.Add( controlPanel );
        }

        /// <summary>
        /// Wraps the page in a stretched DockPanel with LastChildFill, so the page fills the whole
        /// tab area. Tabs appear in call order.
        /// </summary>
        public void AddTab( string caption, FrameworkElement tabPage ) {
            TabItem tab = new TabItem();
            DockPanel panel = new DockPanel();

            tab.Content = panel;
            tab.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            tab.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;

            tab.Header = caption;
            panel.LastChildFill = true;
            panel.Children.Add(tabPage);
            panel.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            panel.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;


            _Tabbed_Doc.Items.Add(tab);
                       
            tabHeaders.Add( caption );
            // Dictionary.Add throws ArgumentException for a caption already registered, so
            // captions must be unique.
            tabs.Add( caption, tab );

            if( isTheFirstTab ) {
                isTheFirstTab = false;
                tab.Focus();
            }

        }

        /// <summary>
        /// Keyed by the caption text with the default string comparer, so lookups are exact and
        /// case-sensitive.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, TabItem> tabs = new System.Collections.Generic.Dictionary<string,TabItem>();

        private System.Collections.Generic.List<string> tabHeaders = new System.Collections.Generic.List<string>();

        public void ChangeTabVisibility( string caption, Visibility visibility ) {
            // Captions that were never added are ignored.
            if( tabs.ContainsKey( caption ) ) {
                TabItem panel = tabs[caption];
                panel.Visibility = visibility;
            }
        }

        public void ClearTabs() {
            _Tabbed_Doc.Items.Clear();
            _Custom_Info_Panel.Children.Clear();
            tabs.Clear();
        }

        /// <summary>
        /// Setting Dirty true here calls Controller.CheckMandatoryFields, so ResetLayout needs
        /// Initialize to have run. A non-null image also hides the progress animation through
        /// ItemIcon.
        /// </summary>
        public void ResetLayout( string header, Uri image ) {
            Dirty = true;
            EditHeader = header;
            this.image = image;
            ItemIcon = image;
            ClearTabs();
        }


        // This method is necessary within the editor control because of the use of tab controls.
        public UIElement GetTabElement( string caption ) {
            if( tabs.ContainsKey( caption ) ) {
                TabItem tabItem = tabs[caption];
                // Returns the DockPanel that AddTab wrapped around the page, not the page itself.
                // Returns null for an unknown caption.
                return tabItem.Content as UIElement;
            }
            return null;
        }

        // This method is necessary within the editor control because of the use of tab controls.
        public TabItem GetTabItem( string caption ) {
            if( tabs.ContainsKey( caption ) ) {
                return tabs[caption];
            }
            return null;
        }

        public TabbedEditorDefaultCaption AddDefaultInfoPanel( string label, string name ) {
            
            // JustLoaded makes the caption control swallow its next TextChanged, so that change
            // does not mark the page dirty.
            _Info_Control.JustLoaded = true;

            _Info_Control.ItemLabel = label;
            _Info_Control.ItemName = name;

            _Info_Panel.Visibility = Visibility.Visible;

            return _Info_Control;

        }

        /// <summary>
        /// Shows one element in place of the tabs, filling the rest of the editor.
        /// </summary>
        internal void SetContent( FrameworkElement content ) {
            // The new content takes the tab control's grid row while the tabs are collapsed.
            _Tabbed_Doc.Visibility = Visibility.Collapsed;
            Grid.SetRow( content, Grid.GetRow( _Tabbed_Doc ) );
            LayoutRoot.Children.Add( content );
        }

        public void UpdateDefaultInfoPanel( string name ) {
            _Info_Control.ItemName = name;
        }

        public void AddCustomInfoPanel( UserControl customInfo ) {
            // The custom panel replaces the default info panel and is docked at the top.
            _Info_Panel.Visibility = Visibility.Collapsed;
            _Custom_Info_Panel.Visibility = Visibility.Visible;
            _Custom_Info_Panel.Children.Add( customInfo );
            customInfo.SetValue( DockPanel.DockProperty, Dock.Top );
        }

        private void OnClickRefreshButton(object sender, System.Windows.RoutedEventArgs e) {
            // With unsaved changes the user must confirm with OK. Cancel is the default, and any
            // other result leaves the page untouched.
            if (Dirty) {
                MessageBoxResult mbr = MessageDialog.OkCancel(Parent, com.ibm.team.foundation.ui.editors.resources.EditorResources.Discard_Changes_Title, com.ibm.team.foundation.ui.editors.resources.EditorResources.Discard_Changes_Message,
                                                                      System.Drawing.SystemIcons.Warning, MessageBoxResult.Cancel);
                if (mbr != MessageBoxResult.OK) {
                    return;
                }
            }
            // The button stays disabled after the refresh. Only EnableRefreshButton turns it back
            // on.
            EnableRefreshButton(false);

            Controller.Refresh();
            // Clearing Dirty also forces EnableSave to false.
            Dirty = false;
        }

        public void EnableRefreshButton( bool enable ) {
            _Button_Refresh.IsEnabled = enable;
        }

        private void OnClickSaveButton(object sender, System.Windows.RoutedEventArgs e) {
            // Dirty is not reset here.
            Controller.Save();
        }

        #endregion

        #region Properties accessed by other objects

        public bool EnableSave {
            get { return this.enableSave; }
            set {
                // Raises PropertyChanged so data-bound elements pick up the new value.
                this.enableSave = value;
                Notify("EnableSave");
            }
        }
        private bool enableSave;

        public Uri ItemIcon {
            get { return itemIcon; }
            set {
                itemIcon = value;
                // A non-null icon also becomes the image that Done restores, and it stops the
                // animation. Null leaves the animation running, which is how Initialize and
                // InProgress keep progress visible.
                if (itemIcon != null) {
                    this.image = itemIcon;
                    _Animated_Image.Hide();
                }
                Notify("ItemIcon");
            }
        }
        private Uri itemIcon;

        public Uri ProgressIcon {
            get { return progressIcon; }
            set {
                progressIcon = value;
                Notify("ProgressIcon");
            }
        }
        private Uri progressIcon;

        public string EditHeader {
            get { return editHeader; }
            set {
                editHeader = value;
                Notify("EditHeader");
            }
        }
        /// <summary>
        /// The icon that Done restores. Initialize, ResetLayout and every non-null ItemIcon
        /// assignment set it.
        /// </summary>
        private Uri image;
        private string editHeader;

        public RtcEditViewController Controller { get; private set; }

        public RtcEditorPane ParentWindowPane { get; set; }

        public System.Windows.Forms.IWin32Window ParentWindow
        {
            get { return host; }
        }

        private readonly ElementHost host;

        private DependencyObject Parent { get; set; }

        private bool dirty;

        public bool Dirty {
            get {
                return dirty;
            }
            set {
                dirty = value;
                // False always disables save. True enables save only if the controller reports its
                // mandatory fields as complete. For example, if CheckMandatoryFields returns
                // false, Dirty is true but EnableSave stays false.
                if (!dirty) {
                    EnableSave = dirty;
                } else {
                    //Its a bit messy and inefficient but its the simplest solution..
                    EnableSave = Controller.CheckMandatoryFields();
                }
            }
        }

        
        #endregion

        #region Message Handlers

        #region handler when page becomes dirty

        void controller_PageDirtyEvent(object sender, System.EventArgs e)
        {
            // Each dirty notification from the controller re-runs the mandatory-field check
            // through the Dirty setter.
            Dirty = true;
        }

        #endregion

        #endregion

        #region Implementation Methods

        /// <summary>
        /// This method should be called by the hosting window immediately after the control is constructed.
        /// Allowing callers to call this afterwards rather than as a constructor parameter allows xaml support.
        /// </summary>
        internal void Initialize( string header, Uri image, RtcEditViewController controller, DependencyObject parent ) {
            // InitializeComponent must run before the named parts such as _Animated_Image are
            // used. Dirty is set before Controller is assigned, which works only because the false
            // branch does not call the controller.
            this.DataContext = this;
            InitializeComponent();
            Dirty = false;
            EditHeader = header;
            this.image = image;
            // Null keeps the animation showing until Done supplies the stored image.
            ItemIcon = null;
            ProgressIcon = UiUtilsImageCollection.GetImageUri("progress.gif");
            _Animated_Image.Show();

            this.Controller = controller;
            this.Controller.PageDirtyEvent += controller_PageDirtyEvent;
            _Info_Control.Controller = controller;
            this.Parent = parent;
        }

        internal void InProgress()
        {
            // Clearing the icon and showing the animation reverses Done. Done only hides the
            // animation again when the stored image is non-null.
            ItemIcon = null;
            ProgressIcon = UiUtilsImageCollection.GetImageUri("progress.gif");
            _Animated_Image.Show();
        }

        internal void Done() {
            ItemIcon = image;
        }

        internal void Close() {
            Controller.Close();
        }
        #endregion
    }
}
