using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.foundation.ui.usercontrols.expander
{
    /// <summary>
    /// A section whose content can be refreshed, and which tells its section when it is busy.
    /// </summary>
    public interface IExpanderEmbeddedControl
    {
        void Refresh();

        void SetControlStatusChangeDelegate(DynamicContentExpanderItem.SetEmbeddedControlStatus statusChangeDelegate);
    }

    /// <summary>
    /// A section that can be hidden (SectionVisible), whose menu can be hidden (MenuVisible), with
    /// a tool tip, and whose expander control can be shown or not.
    /// </summary>
    public abstract class AbstractExpanderItem : ExpanderItem
    {
        private bool sectionVisible = true;
        private List<Control> menu;

        /// <summary>
        /// The menu list is kept as given: callers may fill it after the section is created, and
        /// it may hold separators as well as menu items.
        /// </summary>
        protected AbstractExpanderItem(string headerName, List<Control> menuItems, UserControl control, bool isExpanded, int priority)
            : base(headerName, new List<MenuItem>(), control, isExpanded, priority)
        {
            menu = menuItems ?? new List<Control>();
            MenuVisible = Visibility.Visible;
        }

        /// <summary>
        /// The section's menu (menu items and separators). It hides the base list, which holds
        /// menu items only; a view that binds to MenuItems gets this list.
        /// </summary>
        public new List<Control> MenuItems
        {
            get { return menu; }
            set
            {
                menu = value ?? new List<Control>();
                base.MenuItems = menu.OfType<MenuItem>().ToList();
            }
        }

        public bool SectionVisible
        {
            get { return sectionVisible; }
            set
            {
                sectionVisible = value;
                OnPropertyChanged("SectionVisible");
            }
        }

        public Visibility MenuVisible { get; set; }

        public string ExpanderToolTip { get; set; }

        public bool IsShowExpanderControlTrue { get; set; }
    }

    /// <summary>
    /// A section whose content is fetched by its control: the section shows the control busy while
    /// it fetches, and Refresh fetches again.
    /// </summary>
    public class DynamicContentExpanderItem : AbstractExpanderItem
    {
        public delegate void SetEmbeddedControlStatus(bool isBusy);

        public DynamicContentExpanderItem(string headerName, List<Control> menuItems, IExpanderEmbeddedControl control, bool isExpanded, int priority)
            : base(headerName, menuItems, control as UserControl, isExpanded, priority)
        {
            control.SetControlStatusChangeDelegate(busy => IsBusy = busy);
        }

        /// <summary>Whether the content is being fetched.</summary>
        public bool IsBusy { get; private set; }

        public new IExpanderEmbeddedControl Control
        {
            get { return base.Control as IExpanderEmbeddedControl; }
        }

        public void Refresh()
        {
            Control.Refresh();
        }
    }
}
