using System;
using System.Windows.Controls;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;

namespace com.ibm.team.scm.ui.wizards.changeflowtarget
{
    /// <summary>
    /// Picks the workspace or stream that a flow target wizard's input asks for, searching its
    /// target repository (else its source repository). The page that hosts it learns of a choice
    /// (EnableSave), of its loss (DisableSave) and of a double click (PerformOkAction).
    /// </summary>
    public class FlowTargetPicker : UserControl
    {
        private readonly WorkspaceStreamPicker picker = new WorkspaceStreamPicker();

        public event EventHandler PerformOkAction;
        public event EventHandler EnableSave;
        public event EventHandler DisableSave;

        public FlowTargetPicker()
        {
            Content = picker;
            picker.WorkspaceStreamSelected += (sender, e) => Raise(EnableSave);
            picker.WorkspaceStreamUnselected += (sender, e) => Raise(DisableSave);
            picker.WorkspaceStreamDoubleClicked += (sender, e) => Raise(PerformOkAction);
        }

        public void InitPicker(FlowTargetPickerData data)
        {
            ITeamRepository repository = data.Input.TargetRepository ?? data.Input.SourceRepository;
            picker.InitPicker(new WorkspaceStreamPickerDataContext(repository));
        }

        /// <summary>The chosen workspace or stream, or null while there is none.</summary>
        public WorkspaceViewModel GetSelection()
        {
            BasicWorkspaceDetails selected = picker.GetSelectedWorkspaceStream();
            return selected == null ? null : new WorkspaceViewModel(selected);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
