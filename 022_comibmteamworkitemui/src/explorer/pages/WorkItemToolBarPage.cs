/*
 * Toolbar for the work item explorer. It binds its buttons to the shared work item commands,
 * routed to the explorer, loads their icons, and forwards the pin, filter and clear-filter actions
 * to the explorer. The explorer is stored before the markup is loaded. Tooltips, command bindings
 * and images are set afterwards, since they need the named elements that InitializeComponent
 * creates.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.workitem.ui.commands;
using System.Windows.Media.Imaging;
using System.Windows.Media;

using CheckBox = System.Windows.Controls.CheckBox;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Keyboard = System.Windows.Input.Keyboard;
using ScrollViewer = System.Windows.Controls.ScrollViewer;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.explorer.pages {
    public partial class WorkItemToolBarPage : UserControl {

        /// <summary>
        /// Explorer that receives every command from this toolbar and holds the pin and filter
        /// state.
        /// </summary>
        public readonly WorkItemExplorer control;

        public WorkItemToolBarPage(WorkItemExplorer control) {
            this.control = control;
            // Creates the named buttons and images; the statements after it would hit null fields
            // if they ran first.
            InitializeComponent();
            this.helpButton.ToolTip = ProductHelpUtil.HelpToolTip;
            this.helpBtnImage.Source = ProductHelpUtil.HelpIcon;
            PinInputButton.ToolTip = WorkItemUIResources.Explorer_PinQuery_Tooltip;
            columnsMenu.ToolTip = WorkItemUIResources.WorkItemExplorer_COLUMNS_MENU;
            SetCommandBindings();
            SetButtonImages();
            // Starts unpinned, which matches the pin tooltip set above.
            PinInputButton.IsChecked = false;
            filterCheckBox.ToolTip = WorkItemUIResources.WorkitemEnableFilterTooltip;
        }

        private void helpButton_Click(object sender, RoutedEventArgs e) {
            ProductHelpUtil.ShowRTCHelp(ProductHelpUtil.HelpPage.TEAM_CONCERT_WORK_ITEM_EXPLORER);
        }

        private void SetCommandBindings() {
            this.workItemCreateQueryBtn.Command = WorkItemCommands.CreateQuery;
            this.workItemEditQueryBtn.Command = WorkItemCommands.EditQuery;
            this.workItemRunQueryBtn.Command = WorkItemCommands.RunQuery;
            this.workItemRerunQueryBtn.Command = WorkItemCommands.RefreshQuery;
            this.workItemCancelQueryBtn.Command = WorkItemCommands.CancelQuery;
            this.workItemShowNextBtn.Command = WorkItemCommands.ShowNextWorkItem;
            this.workItemShowPrevBtn.Command = WorkItemCommands.ShowPrevWorkItem;
            this.workItemCreateWorkItemBtn.Command = WorkItemCommands.CreateWorkIteminEditor;
            this.columnsMenu.Command = WorkItemCommands.ColumnsMenu;

            // CommandTarget routes each command to the explorer instead of the focused element.
            // The explorer's bindings therefore decide CanExecute and Executed even when keyboard
            // focus is elsewhere.
            this.workItemCreateQueryBtn.CommandTarget = this.control;
            this.workItemEditQueryBtn.CommandTarget = this.control;
            this.workItemRunQueryBtn.CommandTarget = this.control;
            this.workItemRerunQueryBtn.CommandTarget = this.control;
            this.workItemCancelQueryBtn.CommandTarget = this.control;
            this.workItemShowNextBtn.CommandTarget = this.control;
            this.workItemShowPrevBtn.CommandTarget = this.control;
            this.workItemCreateWorkItemBtn.CommandTarget = this.control;
            this.columnsMenu.CommandTarget = this.control;
        }

        private void SetButtonImages() {
            workItemCreateQueryBtnImage.Source = GetImageSource("crtquery.gif");
            workItemEditQueryBtnImage.Source = GetImageSource("edit-current-query.gif");
            workItemRunQueryBtnImage.Source = GetImageSource("run-query.gif");
            workItemRerunQueryBtnImage.Source = GetImageSource("refreshquery.gif");
            workItemCancelQueryBtnImage.Source = GetImageSource("cancel.gif");
            workItemShowNextWIBtnImage.Source = GetImageSource("search_next.gif");
            workItemShowPrevWIBtnImage.Source = GetImageSource("search_prev.gif");
            workItemCreateWorkItemBtnImage.Source = GetImageSource("crtworkitem.gif");
            // The pin image comes from the pool's pin constant rather than a literal file name. It
            // is not changed when the button toggles; only the tooltip changes.
            PinInputImage.Source = GetImageSource(WorkItemImagePool.PININPUT_TRUE);
        }

        /// <summary>
        /// Resolves the name under the EnabledIcons folder through the image pool and loads a new
        /// BitmapImage on each call.
        /// </summary>
        private static ImageSource GetImageSource(string iconName) {
            return new BitmapImage(WorkItemImagePool.GetImageUri(iconName, "EnabledIcons/"));
        }

        /// <summary>
        /// Acts only when hosted in a WorkItemToolWindow. Anywhere else the button toggles
        /// visually, but the explorer's pin flag stays as it was.
        /// </summary>
        private void PinInputButton_Click(object sender, RoutedEventArgs e) {
            if (control.ParentToolWindowPane is WorkItemToolWindow) {
                // IsChecked is bool?, so comparing to true treats null (indeterminate) as
                // unpinned.
                if (PinInputButton.IsChecked == true) {
                    control.IsPinOptionSetTrue = true;
                    PinInputButton.ToolTip = WorkItemUIResources.Explorer_UnPin_ToolTip;
                } else {
                    control.IsPinOptionSetTrue = false;
                    PinInputButton.ToolTip = WorkItemUIResources.Explorer_PinQuery_Tooltip;
                }
            }
        }

        /// <summary>
        /// Reads the box's state rather than the event kind, so one handler can serve both check
        /// and uncheck. The compare skips EnableFilters when the explorer already matches; for
        /// example, old true and new true does nothing.
        /// </summary>
        private void FilterChecked(object sender, RoutedEventArgs e) {
            bool oldEnabled = control.IsFilterEnabled;
            bool newEnabled = filterCheckBox.IsChecked == true;
            if (oldEnabled != newEnabled) {
                control.EnableFilters(newEnabled);
                // The tooltip offers the opposite action: disable when filters are now on, enable
                // when they are off.
                filterCheckBox.ToolTip = newEnabled? WorkItemUIResources.WorkitemDisableFilterTooltip : WorkItemUIResources.WorkitemEnableFilterTooltip;
            }
        }

        /// <summary>
        /// Clears the filters on the explorer's list view page; the checkbox state is not changed
        /// here.
        /// </summary>
        private void ClearAllFilters(object sender, RoutedEventArgs e) {
            control.workItemListViewPage.ClearAllFilters();
        }
  }
}
