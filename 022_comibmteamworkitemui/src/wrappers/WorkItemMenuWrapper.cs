/*
 * Wraps one menu entry: a display name, an icon, a related object and a click handler. Both
 * ToString and DisplayName return the name, so a control that shows the wrapper as text displays
 * that name.
 */
using System.Windows;
using System.Windows.Controls;

// ReSharper disable once CheckNamespace
namespace com.ibm.team.workitem.ui
{

    namespace wrappers
    {
        public class WorkItemMenuWrapper
        {
            private readonly object describingObject;
            private readonly string name;
            private readonly RoutedEventHandler menuClickedEventHandler;

            public WorkItemMenuWrapper(object describingObject, string name, Image icon, RoutedEventHandler menuClickedEventHandler)
            {
                this.describingObject = describingObject;
                this.name = name;
                Icon = icon;
                this.menuClickedEventHandler = menuClickedEventHandler;
            }

            public object DescribingObject => describingObject;

            public Image Icon { get; set; }

            /// <summary>
            /// Exposes the click handler given at construction for the menu to attach.
            /// </summary>
            public RoutedEventHandler MenuClickedEventHandler => menuClickedEventHandler;

            public override string ToString()
            {
                return name;
            }

            public string DisplayName => name;
        }
    }
}
