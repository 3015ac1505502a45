/*
 * Helpers for the work item lists and dialogs. SortableAndFilterableListView sorts its default
 * collection view when a column header is clicked, and filters it by comparing a column's cell
 * value. AttributeWidget is the base class of attribute editors: it exposes Value together with
 * change and validity events. BaseMultiSelectDragableListViewManager watches a list's mouse events
 * and hands off to a subclass once a press on a row has moved beyond the system drag distance. The
 * header, search-box and hyperlink controls, the theme, drag-drop and drag-object helpers, and
 * WorkItemReadStateTracker each stand alone, except that DropdownWithSearchbox builds on
 * DropdownWithHeader and SearchBoxFilter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using com.ibm.team.foundation.core.preferences;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dragdrop;
using Attribute = com.ibm.team.workitem.ui.explorer.attributes.Attribute;

namespace com.ibm.team.workitem.ui.usercontrols
{
    /// <summary>
    /// A list view whose column headers sort the rows (by the column's sort property) and which
    /// filters its rows by the value of a column cell.
    /// </summary>
    public class SortableAndFilterableListView : ListView
    {
        /// <summary>
        /// This remembers the property of the last sorted column, so a second click on the same
        /// header can reverse the direction.
        /// </summary>
        private string sortPath;
        private ListSortDirection direction = ListSortDirection.Ascending;

        public SortableAndFilterableListView()
        {
            AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(OnHeaderClick));
            // This is the default cell reader. Callers can replace it, and Filter then compares
            // whatever the replacement returns.
            CellContentProvider = ReadCell;
        }

        /// <summary>The value a row shows in a column; by default the column's bound property.</summary>
        public Func<object, GridViewColumn, object> CellContentProvider { get; set; }

        private static object ReadCell(object row, GridViewColumn column)
        {
            // The column's sort property name wins over the path of its display binding. The
            // chosen name is looked up as one property of the row's runtime type; when no property
            // matches, the cell value is null.
            string path = SortableListView.GetSortPropertyName(column);
            Binding binding = column.DisplayMemberBinding as Binding;
            if (path == null && binding != null && binding.Path != null)
            {
                path = binding.Path.Path;
            }
            System.Reflection.PropertyInfo property = path != null && row != null ? row.GetType().GetProperty(path) : null;
            return property != null ? property.GetValue(row, null) : null;
        }

        private void OnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            if (header == null || header.Column == null)
            {
                return;
            }
            string path = SortableListView.GetSortPropertyName(header.Column);
            if (String.IsNullOrEmpty(path))
            {
                return;
            }
            // Trace: the first click on Summary sorts ascending, a second click on it sorts
            // descending, and a third sorts ascending again. A click on a different column always
            // starts ascending.
            direction = path == sortPath && direction == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            sortPath = path;
            Sort(path, direction);
        }

        protected virtual void Sort(string sortBy, ListSortDirection direction)
        {
            // This is the default view of the bound source, or of the list's own Items when
            // nothing is bound. Clearing the view first keeps exactly one sort key.
            ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource ?? Items);
            view.SortDescriptions.Clear();
            view.SortDescriptions.Add(new SortDescription(sortBy, direction));
            view.Refresh();
        }

        /// <summary>Keeps the rows whose cell in the column equals the value.</summary>
        protected virtual void Filter(GridViewColumn filterColumn, object filterValue)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource ?? Items);
            // The static Equals lets a null filter value keep exactly the rows whose cell is null.
            // Each call replaces any earlier filter; it does not combine with it.
            view.Filter = row => Equals(CellContentProvider(row, filterColumn), filterValue);
        }
    }

    /// <summary>
    /// An editor of one attribute value in a dialog: its Value as text, and events telling
    /// whether what was entered is valid.
    /// </summary>
    public class AttributeWidget : UserControl, INotifyPropertyChanged
    {
        private string value;

        public AttributeWidget(Attribute attribute)
        {
            Attribute = attribute;
        }

        public Attribute Attribute { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ValidValueEntered;
        public event EventHandler InvalidValueEntered;

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the new text equals the
        /// old.
        /// </summary>
        public virtual string Value
        {
            get { return value; }
            set
            {
                this.value = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("Value"));
                }
            }
        }

        public virtual void SetFocus()
        {
            Focus();
        }

        /// <summary>
        /// Subclasses call this and its invalid twin to tell listeners whether the entered text is
        /// acceptable. Nothing is raised when there are no subscribers.
        /// </summary>
        protected void RaiseValidValueEnteredEvent()
        {
            EventHandler handler = ValidValueEntered;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected void RaiseInvalidValueEnteredEvent()
        {
            EventHandler handler = InvalidValueEntered;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}

namespace com.ibm.team.workitem.ui.usercontrols.LightWeightAttributeWidgets
{
    /// <summary>An attribute editor of the lightweight work item dialogs.</summary>
    public class AttributeWidget : com.ibm.team.workitem.ui.usercontrols.AttributeWidget
    {
        /// <summary>
        /// This adds nothing to the base class. It exists only so the lightweight dialogs have a
        /// type of their own in this namespace.
        /// </summary>
        public AttributeWidget(Attribute attribute) : base(attribute)
        {
        }
    }
}

namespace com.ibm.team.workitem.ui.explorer.pages
{
    /// <summary>
    /// Starts a drag of the selected rows of a list view once the mouse moved far enough with the
    /// left button down on a row.
    /// </summary>
    public abstract class BaseMultiSelectDragableListViewManager
    {
        /// <summary>
        /// The three mouse handlers share `startPoint` and `pressed`. `pressed` is true only
        /// between a left press on a row and either its release or the start of a drag.
        /// </summary>
        private Point startPoint;
        private bool pressed;

        protected BaseMultiSelectDragableListViewManager(ListView listView)
        {
            Listview = listView;
            Listview.PreviewMouseLeftButtonDown += OnMouseDown;
            Listview.PreviewMouseMove += OnMouseMove;
            Listview.PreviewMouseLeftButtonUp += OnMouseUp;
        }

        protected ListView Listview { get; private set; }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(Listview);
            // A press on a header or on empty space finds no ListViewItem, so moving the mouse
            // afterwards never starts a drag.
            pressed = EventUtil.getSourceListViewItem<ListViewItem>(e) != null;
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            pressed = false;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!pressed || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            // The distance is checked on each axis against the system minimum drag distance. For
            // example, if that minimum were 4 pixels, a 5-pixel horizontal move would start a drag
            // and a 3-pixel move would not.
            Vector moved = startPoint - e.GetPosition(Listview);
            if (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                // `pressed` is cleared before the hand-off, so further moves during or after the
                // drag cannot start a second one.
                pressed = false;
                DoDragDrop(Listview, e);
            }
        }

        protected abstract void DoDragDrop(ListView listBox, MouseEventArgs e);

        /// <summary>
        /// After this runs, the list's mouse events no longer reach the manager.
        /// </summary>
        public virtual void Dispose()
        {
            Listview.PreviewMouseLeftButtonDown -= OnMouseDown;
            Listview.PreviewMouseMove -= OnMouseMove;
            Listview.PreviewMouseLeftButtonUp -= OnMouseUp;
        }
    }

    public static class EventUtil
    {
        /// <summary>The element of type T that the event came from or lies in, or null.</summary>
        public static T getSourceListViewItem<T>(RoutedEventArgs e) where T : DependencyObject
        {
            DependencyObject current = e.OriginalSource as DependencyObject;
            while (current != null && !(current is T))
            {
                // The climb uses the visual tree for Visual and Visual3D elements and the logical
                // tree for anything else, such as a Run inside a text block. It stops at the first
                // T it finds, or returns null at the root.
                current = current is Visual || current is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            }
            return current as T;
        }
    }

    /// <summary>A column header: the column's name and a drop-down shown when filters are on.</summary>
    public class DropdownWithHeader : StackPanel
    {
        /// <summary>
        /// The toggle shows a down-arrow glyph. Its checked state and the popup's IsOpen are kept
        /// in step by the handlers below.
        /// </summary>
        private readonly ToggleButton toggle = new ToggleButton { Content = "\u25BE", Margin = new Thickness(4, 0, 0, 0), Padding = new Thickness(2, 0, 2, 0) };
        private readonly Popup popup = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom };

        public DropdownWithHeader(string header, Control dropDownMenuControl, bool showDropDown)
        {
            Orientation = Orientation.Horizontal;
            DropDownMenuControl = dropDownMenuControl;
            Children.Add(new TextBlock { Text = header, VerticalAlignment = VerticalAlignment.Center });
            Children.Add(toggle);
            popup.PlacementTarget = toggle;
            popup.Child = new Border { Background = SystemColors.WindowBrush, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1), Child = dropDownMenuControl };
            toggle.Checked += delegate { popup.IsOpen = true; };
            toggle.Unchecked += delegate { popup.IsOpen = false; };
            // Because StaysOpen is false, a click outside closes the popup; this handler then
            // unchecks the toggle, so the next click on it opens the popup again.
            popup.Closed += delegate { toggle.IsChecked = false; };
            ShowDropDown(showDropDown);
        }

        public Control DropDownMenuControl { get; private set; }

        public void ShowDropDown(bool show)
        {
            // Hiding the drop-down also closes its popup if it is open.
            toggle.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            if (!show)
            {
                popup.IsOpen = false;
            }
        }
    }

    /// <summary>A search box for a column filter: Enter searches, the clear button clears.</summary>
    public class SearchBoxFilter : ContentControl
    {
        private readonly TextBox textBox = new TextBox { MinWidth = 120, Margin = new Thickness(2) };

        public event EventHandler<EventArgs> SearchRequested;
        public event EventHandler<EventArgs> SearchCleared;

        public SearchBoxFilter()
        {
            Button clear = new Button { Content = "\u2715", Margin = new Thickness(2), Padding = new Thickness(3, 0, 3, 0) };
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(clear, Dock.Right);
            panel.Children.Add(clear);
            panel.Children.Add(textBox);
            Content = panel;
            textBox.KeyDown += (sender, e) =>
            {
                // Enter raises SearchRequested with the current text left in place; other keys are
                // ignored.
                if (e.Key == Key.Enter && SearchRequested != null)
                {
                    SearchRequested(this, EventArgs.Empty);
                }
            };
            clear.Click += (sender, e) => ClearSearch(sender, e);
        }

        public string SearchText
        {
            get { return textBox.Text; }
        }

        /// <summary>
        /// The text is emptied before SearchCleared is raised, so any handler that reads SearchText
        /// sees an empty string.
        /// </summary>
        public void ClearSearch(object sender, EventArgs e)
        {
            textBox.Text = String.Empty;
            if (SearchCleared != null)
            {
                SearchCleared(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>A column header with a search filter for the column's values.</summary>
    public class DropdownWithSearchbox
    {
        public delegate void PerformSearchActionHandler(object sender, EventArgs e, string searchText);
        public delegate void ClearSearchActionHandler(object sender, EventArgs e);

        private readonly SearchBoxFilter searchBox = new SearchBoxFilter();

        public DropdownWithSearchbox(string header, bool showDropDown, PerformSearchActionHandler performSearch, ClearSearchActionHandler clearSearch)
        {
            Dropdown = new DropdownWithHeader(header, searchBox, showDropDown);
            searchBox.SearchRequested += (sender, e) => performSearch(this, e, searchBox.SearchText);
            // Clearing first runs the search action with empty text and only then calls the clear
            // action.
            searchBox.SearchCleared += (sender, e) =>
            {
                performSearch(this, e, String.Empty);
                clearSearch(this, e);
            };
        }

        public DropdownWithHeader Dropdown { get; private set; }

        /// <summary>What the owner keeps with the search box (the grid view column).</summary>
        public object Tag { get; set; }
    }
}

namespace com.ibm.team.workitem.ui.explorer
{
    /// <summary>A text block showing a link attribute value as a hyperlink to its address.</summary>
    public class HyperLinkTextBlock : TextBlock
    {
        /// <summary>
        /// The change callback rebuilds the inlines every time AttributeValue changes.
        /// </summary>
        public static readonly DependencyProperty AttributeValueProperty = DependencyProperty.Register("AttributeValue", typeof(object),
            typeof(HyperLinkTextBlock), new PropertyMetadata(null, (d, e) => ((HyperLinkTextBlock)d).Show(e.NewValue)));

        public object AttributeValue
        {
            get { return GetValue(AttributeValueProperty); }
            set { SetValue(AttributeValueProperty, value); }
        }

        private void Show(object value)
        {
            Inlines.Clear();
            string text = value != null ? value.ToString() : String.Empty;
            Uri uri;
            // Only text that parses as an absolute URI becomes a link; anything else, such as a
            // relative path, is shown as plain text.
            if (Uri.TryCreate(text, UriKind.Absolute, out uri))
            {
                Hyperlink link = new Hyperlink(new Run(text)) { NavigateUri = uri };
                // Navigation is routed to WebUIUtils.OpenInWebUI with the link's URI as a string.
                link.RequestNavigate += (sender, e) => com.ibm.team.process.ui.utils.WebUIUtils.OpenInWebUI(e.Uri.ToString());
                Inlines.Add(link);
            }
            else
            {
                Inlines.Add(new Run(text));
            }
        }
    }

    /// <summary>A color of the IDE's theme, by its resource key.</summary>
    public class ThemedColor
    {
        public ThemedColor(Brush brush)
        {
            Brush = brush;
        }

        public Brush Brush { get; private set; }
    }

    public static class ThemeColorProvider
    {
        /// <summary>The brush the application's resources hold under the key, else the text brush.</summary>
        public static ThemedColor GetThemedColor(string key)
        {
            // When there is no current Application, no resource under the key, or a resource that
            // is not a Brush, the system control-text brush is used instead.
            Brush brush = Application.Current != null ? Application.Current.TryFindResource(key) as Brush : null;
            return new ThemedColor(brush ?? SystemColors.ControlTextBrush);
        }
    }

    /// <summary>Helpers for drag and drop in the work item lists.</summary>
    public static class DragDropUtils
    {
        /// <summary>The data item of the list row under the point, or null.</summary>
        public static object GetObjectAtMousePosition(ItemsControl list, Point point)
        {
            DependencyObject hit = list.InputHitTest(point) as DependencyObject;
            // The walk climbs from the hit element until it reaches a row container or the list
            // itself. A hit outside any row therefore yields null.
            while (hit != null && !(hit is ListViewItem) && hit != list)
            {
                hit = hit is Visual ? VisualTreeHelper.GetParent(hit) : LogicalTreeHelper.GetParent(hit);
            }
            ListViewItem item = hit as ListViewItem;
            return item != null ? list.ItemContainerGenerator.ItemFromContainer(item) : null;
        }

        /// <summary>Whether all the objects are of one type.</summary>
        public static bool AreAllOfSameType(object[] objects)
        {
            // The check starts at index 1, so an empty array or a single-element array returns
            // true, even when that one element is null. With two or more elements, any null gives
            // false.
            for (int i = 1; i < objects.Length; i++)
            {
                if (objects[i] == null || objects[0] == null || objects[i].GetType() != objects[0].GetType())
                {
                    return false;
                }
            }
            return true;
        }
    }
}

namespace com.ibm.team.workitem.ui
{
    /// <summary>A work item being dragged from a work item view.</summary>
    [Serializable]
    public class WorkItemDragObject : RTCDragObject
    {
        public WorkItemDragObject(string itemId, string repositoryURL, string summary, int id)
            : base(itemId, repositoryURL, summary, id)
        {
            // Both drag-object types mark their source as the work item view.
            SourceView = DragObjectSourceView.VIEW_WORKITEM;
        }

        public string ProjectAreaItemId { get; set; }
    }

    /// <summary>A work item query being dragged.</summary>
    [Serializable]
    public class WorkItemQueryDragObject : RTCDragObject
    {
        public WorkItemQueryDragObject(string itemId, string repositoryURL, string name)
            : base(itemId, repositoryURL, name)
        {
            SourceView = DragObjectSourceView.VIEW_WORKITEM;
        }
    }
}

namespace com.ibm.team.workitem.common.model
{
    using com.ibm.team.workitem.rest.dto;
    using com.ibm.team.workitem.ui.explorer;

    /// <summary>
    /// Whether the user has seen a work item since it last changed: marking it read keeps the
    /// version seen (its modification time or state id) in the user's preferences; it is read
    /// while that version is still the current one.
    /// </summary>
    public class WorkItemReadStateTracker
    {
        /// <summary>
        /// Entries are stored in this preference file under the "read" type, with the seen version
        /// kept under the "version" key.
        /// </summary>
        private const string PREFERENCES = "workitem_readstate.prefs";
        private const string TYPE = "read";
        private const string VERSION = "version";

        private readonly string itemId;
        private readonly string repositoryURI;
        private readonly string version;

        public WorkItemReadStateTracker(string workItemItemId, string repositoryURI) : this(workItemItemId, repositoryURI, null)
        {
        }

        /// <summary>
        /// The version comes from the list item's Modified value, and is null when that value is
        /// missing.
        /// </summary>
        public WorkItemReadStateTracker(WorkItemListViewItem workItem, string repositoryURI)
            : this(workItem.ItemId, repositoryURI, workItem.Modified != null ? workItem.Modified.Value : null)
        {
        }

        /// <summary>
        /// For a full work item, the version is its state id.
        /// </summary>
        public WorkItemReadStateTracker(WorkItemDTO workItem, string repositoryURI) : this(workItem.ItemId, repositoryURI, workItem.StateId)
        {
        }

        private WorkItemReadStateTracker(string itemId, string repositoryURI, string version)
        {
            this.itemId = itemId;
            this.repositoryURI = repositoryURI;
            this.version = version;
        }

        private string Key
        {
            // The key joins the repository and the item id with '#', so the same item id in two
            // repositories is tracked separately.
            get { return repositoryURI + "#" + itemId; }
        }

        public bool isMarkedRead()
        {
            UserPreference entry = UserPreferences.GetCurrentPreferences(PREFERENCES).GetPreferences(TYPE, Key);
            // A tracker built without a version treats any stored entry as read. Otherwise the
            // stored version must equal this tracker's version.
            return entry != null && (version == null || version == entry.Get(VERSION));
        }

        public void markRead()
        {
            UserPreferences preferences = UserPreferences.GetCurrentPreferences(PREFERENCES);
            UserPreference entry = new UserPreference(TYPE, Key);
            // A null version is stored as an empty string. The preferences are saved at once, not
            // at some later point.
            entry.Put(VERSION, version ?? String.Empty);
            preferences.UpdatePreference(entry);
            preferences.Save();
        }
    }
}
