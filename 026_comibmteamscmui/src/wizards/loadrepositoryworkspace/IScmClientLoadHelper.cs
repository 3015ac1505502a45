using System;
using System.Drawing;
using System.Windows;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.events;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.wizards.loadrepositoryworkspace
{
    /// <summary>
    /// What the load wizard asks of the program that hosts it: where to load, whether the open
    /// sandbox may be left, and what to do before and after a load.
    /// </summary>
    public interface IScmClientLoadHelper
    {
        string GetLoadPath();

        /// <summary>
        /// False when the user does not want to leave the open sandbox for the load path; true
        /// otherwise, with closeFileAreasAndSolution telling whether the open one must close.
        /// </summary>
        bool ContinueDisconnect(DependencyObject parent, string title, string loadPath, ref bool closeFileAreasAndSolution);

        void CloseFileAreasAndRelated(IProgressMonitor monitor);

        bool VaildateLoad(DependencyObject parent, LoadWizardData data);

        void LoadCompleted(LoadWizardData.LoadRepoOption loadOperation, string loadPath);
    }

    /// <summary>
    /// The load helper when the host sets none: loads into the current sandbox (else the user's
    /// documents folder), asks before leaving the open sandbox, and validates with LoadValidator.
    /// </summary>
    public class DefaultScmClientLoadHelper : IScmClientLoadHelper
    {
        public string GetLoadPath()
        {
            string sandbox = FilesystemClient.DefaultInstance.CurrentSandbox;
            return String.IsNullOrEmpty(sandbox) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : sandbox;
        }

        public bool ContinueDisconnect(DependencyObject parent, string title, string loadPath, ref bool closeFileAreasAndSolution)
        {
            string sandbox = FilesystemClient.DefaultInstance.CurrentSandbox;
            if (String.IsNullOrEmpty(sandbox) || ResilientPath.Equals(sandbox, loadPath))
            {
                closeFileAreasAndSolution = false;
                return true;
            }
            BasicMessageDialog dialog = new BasicMessageDialog(parent, title,
                String.Format(SCMUILibraryResources.ResourceManager.GetString("LoadWizardData_disconnect_sandbox"), sandbox, loadPath),
                SystemIcons.Question, MessageBoxButton.YesNo, MessageBoxResult.Yes);
            WPFUtil.ShowModalDialog(dialog);
            closeFileAreasAndSolution = dialog.Result == MessageBoxResult.Yes;
            return closeFileAreasAndSolution;
        }

        public void CloseFileAreasAndRelated(IProgressMonitor monitor)
        {
            SandboxUtil.CloseFileAreas(monitor, SCMUILibraryResources.LoadValidator_progress_dialog_title);
        }

        public bool VaildateLoad(DependencyObject parent, LoadWizardData data)
        {
            return new LoadValidator(parent, data).Validate();
        }

        /// <summary>
        /// The loaded folder becomes the current sandbox.
        /// </summary>
        public void LoadCompleted(LoadWizardData.LoadRepoOption loadOperation, string loadPath)
        {
            if (loadOperation != LoadWizardData.LoadRepoOption.DO_NOT_LOAD && loadOperation != LoadWizardData.LoadRepoOption.TRACK_STREAM)
            {
                FilesystemClient.DefaultInstance.CurrentSandbox = loadPath;
                FilesystemEventMediator.DefaultInstance.OnSandboxConnected(this, loadPath);
            }
        }
    }
}
