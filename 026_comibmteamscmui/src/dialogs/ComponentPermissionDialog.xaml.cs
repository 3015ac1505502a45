/*
 * Hosts a permission page for the given visibility data and keeps the dialog's action button in
 * step with it. A complete selection enables the button and clears the error, and an incomplete
 * one disables it and shows the project area scope error.
 */
using System.Windows;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.scm.ui.dialogs
{
    public partial class ComponentPermissionDialog
    {
        DependencyObject parent;
        public ComponentPermissionDialog(DependencyObject parent, VisibilityData data)
        {
            InitializeComponent();
            this._Button_Panel.SetActionHandler(this);
            // Both handlers are attached before PermissionData is assigned, so any completeness
            // event raised by that assignment already reaches the button panel.
            this._Permission_Page.PermissionSelectionIncomplete += new System.EventHandler<System.EventArgs>(_Permission_Page_PermissionSelectionIncomplete);
            this._Permission_Page.PermissionSelectionComplete += new System.EventHandler<System.EventArgs>(_Permission_Page_PermissionSelectionComplete);
            this._Permission_Page.PermissionData = data;
            this.parent = parent;
            WPFUtil.ParentToWin32Window(this.parent, this);
        }

        void _Permission_Page_PermissionSelectionComplete(object sender, System.EventArgs e)
        {
            _Button_Panel.EnableActionButton = true;
            _Top_StackPanel.ClearError();
        }

        void _Permission_Page_PermissionSelectionIncomplete(object sender, System.EventArgs e)
        {
            _Button_Panel.EnableActionButton = false;
            _Top_StackPanel.OnError(SCMUILibraryResources.SELECT_PROJECT_AREA_SCOPE_ERROR);
        }
    }
}
