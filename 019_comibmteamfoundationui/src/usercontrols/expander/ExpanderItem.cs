namespace com.ibm.team.foundation.ui.usercontrols.expander {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Declares individual sections that the expander item can host or replicate.
    /// </summary>
    public class ExpanderItem : INotifyPropertyChanged {

        /// <summary>
        /// The variable for Name property
        /// </summary>
        private string name;
        /// <summary>
        /// The variable for the MenuItems property
        /// </summary>
        private System.Collections.Generic.List<MenuItem> menuItems;
        /// <summary>
        /// The variable for the Expanded property
        /// </summary>
        private Boolean expanded;
        /// <summary>
        /// The variable for the Control property
        /// </summary>
        private UserControl control;
        /// <summary>
        /// The variable for the Priority property
        /// </summary>
        private int priority;

        /// <summary>
        /// Constructor for the ExpanderItem class.
        /// </summary>
        /// <param name="headerName">The name for the generated GroupBox Header</param>
        /// <param name="menuItemsToContribute">The set of context menu items to contribute to the GroupBox header using EssentialUserControlLibrary.ContextMenuHelper.ContributeItemsToMenuItem</param>
        /// <param name="userControlToEmbed">A UserControl or literal that is to be contained within the GroupBox of the generated expander item.</param>
        /// <param name="isExpanded">Indicates whether the item is expanded by default.</param>
        /// <param name="placementPriority">Priority of the item to be sorted according when attempting to organize various expandable sections.</param>
        public ExpanderItem (String headerName, List<MenuItem> menuItemsToContribute, UserControl userControlToEmbed, bool isExpanded, int placementPriority) {
            // The caller's list is stored by reference. Later changes to its contents show up here
            // but raise no change notification.
            this.name = headerName;                     // set the variable for Name
            this.menuItems = menuItemsToContribute;     // set the variable for MenuItems
            this.control = userControlToEmbed;          // set the variable for Control
            this.expanded = isExpanded;                 // set the variable for Expanded
            this.priority = placementPriority;          // set the variable for Priority
        }

        /// <summary>
        /// Constructor for the ExpanderItem class. Initializes with Expanded=true.
        /// </summary>
        /// <param name="headerName">The name for the generated GroupBox Header</param>
        /// <param name="menuItemsToContribute">The set of context menu items to contribute to the GroupBox header using EssentialUserControlLibrary.ContextMenuHelper.ContributeItemsToMenuItem</param>
        /// <param name="userControlToEmbed">A UserControl or literal that is to be contained within the GroupBox of the generated expander item.</param>
        /// <param name="placementPriority">Priority of the item to be sorted according when attempting to organize various expandable sections.</param>
        public ExpanderItem (String headerName, List<MenuItem> menuItemsToContribute, UserControl userControlToEmbed, int placementPriority) : this(headerName, menuItemsToContribute, userControlToEmbed, true, placementPriority) {
        }

        /// <summary>
        /// Constructor for the ExpanderItem class.  Initialize with Expanded=true and default Priority.
        /// </summary>
        /// <param name="headerName">The name for the generated GroupBox Header</param>
        /// <param name="menuItemsToContribute">The set of context menu items to contribute to the GroupBox header using EssentialUserControlLibrary.ContextMenuHelper.ContributeItemsToMenuItem</param>
        /// <param name="userControlToEmbed">A UserControl or literal that is to be contained within the GroupBox of the generated expander item.</param>
        public ExpanderItem (String headerName, List<MenuItem> menuItemsToContribute, UserControl userControlToEmbed) : this(headerName, menuItemsToContribute, userControlToEmbed, true, -1) {
        }

        /// <summary>
        /// Gets or sets the Name as a string, which defines the initial label of the GroupBox header
        /// </summary>
        public String Name {
            get { return this.name; }
            // Every setter raises PropertyChanged even when the new value equals the old one.
            set {
                this.name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the menu items to be contribued by way of EssentialUserControlLibrary.ContextMenuHelper.ContributeItemsToMenuItem
        /// </summary>
        public List<MenuItem> MenuItems {
            get {

                return this.menuItems;
            }
            set {
                this.menuItems = value;
                OnPropertyChanged("MenuItems");
            }
        }

        /// <summary>
        /// Gets or sets whether the item is expanded by default
        /// </summary>
        public bool Expanded {
            get {

                return this.expanded;

            }
            set {
                this.expanded = value;
                OnPropertyChanged("Expanded");
            }
        }

        /// <summary>
        /// Gets or sets the user control to be host by the Expander item.  It will be contained in a GroupBox.
        /// </summary>
        public UserControl Control {
            get {

                return this.control;

            }
            set {
                this.control = value;
                OnPropertyChanged("Control");
            }
        }

        /// <summary>
        /// Gets or sets the placement priority of items within a container when attempting to sort them for vertical placement in a stack panel
        /// </summary>
        public int Priority {
            get {

                return this.priority;

            }
            set {
                this.priority = value;
                OnPropertyChanged("Priority");
            }
        }

        /// <summary>
        /// Event handler for data change notification
        /// </summary>
        protected event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Data change notification exposed through INotifyPropertyChanged
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged {
            add { PropertyChanged += value; }
            remove { PropertyChanged -= value; }
        }

        /// <summary>
        /// Internal method to notify UI
        /// </summary>
        /// <param name="propertyName">The name of the changed property</param>
        protected void OnPropertyChanged(string propertyName) {
            // Without any subscriber, property changes are stored silently.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
