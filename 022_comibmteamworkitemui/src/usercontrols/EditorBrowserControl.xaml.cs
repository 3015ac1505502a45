/*
 * Exposes a bindable HtmlContent string and, on each change, copies the new HTML into the
 * control's webBrowser element, so bindings decide what the browser shows.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.workitem.ui.usercontrols {
    /// <summary>
    /// Interaction logic for EditorBrowserControl.xaml
    /// </summary>
    public partial class EditorBrowserControl : UserControl {

        #region Dependency Property

        
        /// <summary>
        /// The empty-string default does not raise OnHtmlContentChanged, so the browser gets text
        /// only once a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty HtmlContentProperty = DependencyProperty.Register ("HtmlContent", typeof(string), typeof(EditorBrowserControl), new PropertyMetadata(string.Empty, OnHtmlContentChanged));

        public string HtmlContent {
            get {
                return (string)GetValue(HtmlContentProperty);
            }
            set {
                SetValue(HtmlContentProperty, value);
            }
        }

        private static void OnHtmlContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            EditorBrowserControl browserControl = d as EditorBrowserControl;
            // The as cast turns a non-string value into null.
            browserControl.webBrowser.DocumentText = e.NewValue as string;
        }

        #endregion

        /// <summary>
        /// Constructor for the EditorBrowserControl
        /// </summary>
        public EditorBrowserControl() {
            // Builds the webBrowser element that OnHtmlContentChanged writes into.
            InitializeComponent();
        }
        
    }
}
