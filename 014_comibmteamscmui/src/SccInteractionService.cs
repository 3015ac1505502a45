/*
 * Connects an SCC interaction interface to modal WPF dialogs. Each method builds a dialog, shows
 * it modally through WPFUtil, and copies the dialog's result back to the caller through a return
 * value or an out or ref parameter. The progress viewer is the exception: it is only created and
 * handed back. The service provider passed to the constructor is stored in a field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.ui;
using com.ibm.team.foundation.common;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.client;
using com.ibm.team.process.common;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.dialogs;

namespace com.ibm.team.scm.ui
{
    internal class SccInteractionService : ISccInteractionService, SSccInteractionService
    {
        IServiceProvider serviceProvider;

        public SccInteractionService(IServiceProvider sp)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "Constructing a new instance of SccInteractionService");
            serviceProvider = sp;
        }

        /// <summary>
        /// The ref argument seeds the dialog and is overwritten with SelectedSandbox after the
        /// dialog closes, even on cancel. The nullable result tells the caller whether the dialog
        /// was accepted, cancelled or left unset.
        /// </summary>
        public bool? GetSandboxLocation(ref string sandbox)
        {
            SandboxSelectionDialog dialog = new SandboxSelectionDialog(sandbox);
            WPFUtil.ShowModalDialog(dialog);

            sandbox = dialog.SelectedSandbox;

            return dialog.DialogResult;
        }



        /// <summary>
        /// The dialog is built with a null first argument and the given title, then returned
        /// without being shown.
        /// </summary>
        public IProgressViewer GetProgressViewer(string title)
        {
            return new ProgressMonitorDialog(null, title);
        }

        public bool GetWizardOutput(WizardInput input, out WizardOutput output)
        {
            WizardDialogBox wizardDialogBox = new WizardDialogBox(null, input);
            // Reading Value requires the modal call to return a non-null result.
            bool result = WPFUtil.ShowModalDialog(wizardDialogBox).Value;

            // The output is assigned even when the wizard returns false.
            output = wizardDialogBox.WizardOutput;
            return result;

        }
    }
}
