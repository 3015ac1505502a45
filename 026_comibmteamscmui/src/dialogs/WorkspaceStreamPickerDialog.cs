/*
 * Wraps a WorkspaceStreamPicker in a dialog: the picker's selection events keep OK enabled only
 * while a workspace or stream is selected, a double-click on one acts as OK, and Cancel stops the
 * picker's search before closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;

namespace com.ibm.team.scm.ui.dialogs
{
    /// <summary>
    /// Lets the user search for and pick a repository workspace or stream. After OK,
    /// SelectedWorkspace is the pick and SelectedRepository the URL of its repository.
    /// </summary>
    public class WorkspaceStreamPickerDialog : RTCDialog
    {
        private readonly WorkspaceStreamPicker picker = new WorkspaceStreamPicker();
        private readonly DialogButtonPanel buttons = new DialogButtonPanel();
        private readonly WorkspaceStreamPickerDataContext dataContext;

        public WorkspaceStreamPickerDialog(DependencyObject parent, WorkspaceStreamPickerDataContext dataContext)
            : base(parent)
        {
            this.dataContext = dataContext;
            Title = SCMUILibraryResources.ResourceManager.GetString("WorkspaceStreamPickerDialog_Title");
            Width = 500;
            Height = 450;
            DockPanel content = new DockPanel { Margin = new Thickness(8) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            content.Children.Add(buttons);
            content.Children.Add(picker);
            Content = content;
            buttons.SetActionHandler(this);
            // Disabled until the picker reports a selection.
            buttons.EnableActionButton = false;
            picker.InitPicker(dataContext);
            picker.WorkspaceStreamSelected += delegate { buttons.EnableActionButton = picker.GetSelectedWorkspaceStream() != null; };
            picker.WorkspaceStreamUnselected += delegate { buttons.EnableActionButton = false; };
            // Double-clicking with nothing selected does nothing.
            picker.WorkspaceStreamDoubleClicked += delegate { if (picker.GetSelectedWorkspaceStream() != null) PerformAction(); };
        }

        public BasicWorkspaceDetails SelectedWorkspace { get; private set; }

        public string SelectedRepository { get; private set; }

        public override void PerformAction()
        {
            // Assigned before the check, so a call with nothing selected leaves SelectedWorkspace
            // null and the dialog open.
            SelectedWorkspace = picker.GetSelectedWorkspaceStream();
            if (SelectedWorkspace == null)
            {
                return;
            }
            // The URL comes from the repository in the data context's search criteria, not from
            // the picked workspace itself.
            SelectedRepository = dataContext.SearchCriteria.Repository.ConnectionInfo.RepositoryURI;
            base.PerformAction();
        }

        public override void CancelAction()
        {
            // Stops a search that may still be running before the base cancel runs.
            picker.CancelSearch();
            base.CancelAction();
        }
    }
}
