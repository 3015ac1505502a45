/*
 * Wizard page that hosts a picker over the wizard data. The picker's save signals turn the OK
 * button on and off, and OK returns the data through its OnReturn with an OK result.
 */
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.scm.ui.wizards;
using com.ibm.team.scm.ui.wizards.changeflowtarget;

namespace com.ibm.team.filesystem.ui.searchui
{
    /// <summary>
    /// Interaction logic for WorkspaceStreamPickerPage.xaml
    /// </summary>
    public partial class WorkspaceStreamPickerPage : Page
    {
        private readonly SearchWorkspaceStreamWizardData data;
        public WorkspaceStreamPickerPage(SearchWorkspaceStreamWizardData data)
        {
            this.data = data;
            InitializeComponent();
            // Must follow InitializeComponent, which creates the picker control.
            picker.InitPicker(data);
            picker.PerformOkAction += new System.EventHandler(DummyAction);
            picker.EnableSave += new System.EventHandler(EnableOk);
            picker.DisableSave += new System.EventHandler(DisableOk);
        }

        private void EnableOk(object sender, System.EventArgs e)
        {
            okButton.IsEnabled = true;
        }

        private void DisableOk(object sender, System.EventArgs e)
        {
            okButton.IsEnabled = false;
        }

        private void DummyAction(object sender, System.EventArgs e)
        {
            // Because this handler is empty, the picker's own OK signal has no effect; the result
            // is sent only by the OK button.
            return;
        }

        private void OnClickOkButton(object sender, RoutedEventArgs e)
        {
            // The same data object the picker was initialised with is passed back as the wizard
            // result.
            this.data.OnReturn(this, new WizardReturnEventArgs(WizardResult.OK, data));
        }
    }
}
