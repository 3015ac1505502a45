using System.Windows;
using System.Windows.Controls;

using BuildsUIResources = com.ibm.team.build.resources.BuildUIResources;

using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.build.ui.editors.buildresult
{
    /// <summary>
    /// Interaction logic for BuildEditorUpdateHintControl.xaml
    /// </summary>
    internal partial class BuildEditorUpdateHintControl : UserControl
    {
        /// <summary>
        /// Set by ShowHint and cleared by HideHint; a click with no handler only hides the banner.
        /// </summary>
        private RefreshHandler Handler;

        public BuildEditorUpdateHintControl()
            : base()
        {
            InitializeComponent();
            // make sure this message block is not visible to begin with
            MessageBlock.Visibility = Visibility.Collapsed;
        }

        #region Methods

        /// <summary>
        /// Each call replaces the message and the handler, so only the latest refresh action runs.
        /// </summary>
        public void ShowHint(string message, RefreshHandler _handler)
        {
            Message.Text = message;
            MessageBlock.Visibility = Visibility.Visible;
            Handler = _handler;
        }

        public void HideHint()
        {
            Message.Text = @"";
            MessageBlock.Visibility = Visibility.Collapsed;
            Handler = null;
        }

        #endregion

        /// <summary>
        /// The Message text and Handler stay set after a click, so a later ShowHint is needed to
        /// show the banner again.
        /// </summary>
        private void RefreshLink_Click(object sender, RoutedEventArgs e)
        {
            // hide it again after we click on the Refresh link
            MessageBlock.Visibility = Visibility.Collapsed;
            if (Handler != null)
                Handler();
        }
    }
}
