using System.Windows.Controls;

namespace com.ibm.team.scm.ui.historyview.view
{
    /// <summary>
    /// The initial page shown when we're initially sent to the history view
    /// </summary>
    public partial class HistoryViewInitialPage : UserControl
    {
        private readonly HistoryView historyView;

        /// <summary>
        /// Only stores the view; the prompt text comes from the XAML.
        /// </summary>
        public HistoryViewInitialPage(HistoryView historyView)
        {
            this.historyView = historyView;
            InitializeComponent();
        }
    }
}
