/*
 * Code-behind for the history view toolbar. It wires the buttons to the shared history commands,
 * sets their icons, and makes a properties object the binding source for enablement and the menu
 * check mark. The constructor calls InitializeComponent before touching any named control. The
 * check-in history handler flips the view's change-set history when that is allowed. It then
 * always asks the properties object to raise its notifications again.
 */
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.foundation.ui.util;

namespace com.ibm.team.scm.ui.historyview.view
{
    /// <summary>
    /// Interaction logic for the toolbar of the history view
    /// </summary>
    public partial class HistoryViewToolBarPage : UserControl
    {
        private readonly HistoryView historyView;
        /// <summary>
        /// The public field and the ToolbarProperties property return the same instance, which is
        /// created once in the constructor.
        /// </summary>
        public readonly HistoryViewToolBarProperties toolbarProperties;

        public HistoryViewToolBarProperties ToolbarProperties
        {
            get { return toolbarProperties;  }
        }

        public HistoryViewToolBarPage(HistoryView historyView)
        {
            this.historyView = historyView;

            // The named controls used below exist only after this call.
            InitializeComponent();

            toolbarProperties = new HistoryViewToolBarProperties(historyView);

            helpButton.ToolTip = ProductHelpUtil.HelpToolTip;
            helpBtnImage.Source = ProductHelpUtil.HelpIcon;

            SetCommandBindings();

            refreshBtnImage.Source = ImagePool.GetImageSource("refresh.gif", "EnabledIcons/");
            inCurrentFlowTargetImage.Source = ImagePool.GetImageSource("stream.gif", "EnabledIcons/");
            isComponentImage.Source = ImagePool.GetImageSource("histstream.gif", "EnabledIcons/");

            // Bindings in the toolbar's markup resolve against the properties object, not against
            // the page.
            DataContext = ToolbarProperties;
        }

        #region Commands

        private void SetCommandBindings()
        {
            refreshBtn.Command = HistoryCommands.RefreshView;
            inCurrentFlowTarget.Command = HistoryCommands.InCurrentFlowTarget;
            isComponentBtn.Command = HistoryCommands.InComponent;
            allInRepositoryBtn.Command = HistoryCommands.AllInRepository;
            showBaselinesMenuItem.Command = HistoryCommands.ShowBaselines;
            showBaselinesMenuItem.Header = ScmUIHistoryViewResources.ShowBaselines_Menu;
        }

        private void helpButton_Click(object sender, RoutedEventArgs e)
        {
            ProductHelpUtil.ShowRTCHelp(ProductHelpUtil.HelpPage.SourceControlEditor);
        }

        private void OnShowCheckinHistory(object sender, RoutedEventArgs e)
        {
            // When history cannot be shown nothing is toggled, but the notification below still
            // runs so the menu state stays current.
            if (CanShowChangeSetHistory)
            {
                // Passes the opposite of the current state, so each click switches history on or
                // off.
                historyView.ShowChangeSetHistory(!IsChangeSetHistoryShown());
            }

            // update menu tickmark
            ToolbarProperties.NotifyInputChanged();
        }

        #endregion


        #region Dynamically computed values

        public bool CanShowChangeSetHistory
        {
            get
            {
                return historyView.CanShowChangeSetHistory();
            }
        }

        /// <summary>
        /// With no provider this reports not shown even if the view's flag is set, so the next
        /// toggle asks to show history.
        /// </summary>
        private bool IsChangeSetHistoryShown()
        {
            return historyView.ChangeSetHistoryProvider != null && historyView.IsChangeSetHistoryShown;
        }

        #endregion
    }
}
