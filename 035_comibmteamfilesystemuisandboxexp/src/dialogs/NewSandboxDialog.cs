/*
 * Dialog that asks for a folder to use as a new sandbox. The location comes from typing, which
 * reaches UpdateStatus through the text-changed handler, or from a folder browser. Each change is
 * normalized with ResilientPath and validated, and the result enables or disables the action
 * button. SelectedPath is only overwritten by a location that passes validation, and StatusMessage
 * is set only when a check fails.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.core.io;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.dialogs
{
    /// <summary>
    /// Interaction logic for NewSandboxDialog.xaml
    /// </summary>
    public partial class NewSandboxDialog : RTCDialog
    {
        public string StatusMessage { get; set; }
        public string SelectedPath { get; set; }

        public NewSandboxDialog(DependencyObject parent)
        {
            // InitializeComponent must run first because it creates the named XAML elements, such
            // as _Button_Panel used on the next line.
            this.InitializeComponent();
            _Button_Panel.SetActionHandler(this);
            WPFUtil.ParentToWin32Window(parent, this);   
        }

        private void OnBrowseLocation(Object sender, RoutedEventArgs e)
        {         
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.SelectedPath = string.Empty;
            // Cancelling the browser leaves the typed text and the status as they were.
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string path = ResilientPath.GetResilientPath(folderBrowserDialog.SelectedPath);
                _Area_Location.Text = path;
                UpdateStatus();
            }
        }

        private void OnSetLocation(Object sender, TextChangedEventArgs e)
        {
            UpdateStatus();
        }
        
        private void UpdateStatus()
        {
            bool validStatus = ValidateAreaLocation();
            // An invalid entry disables the button but keeps the previous SelectedPath, so
            // SelectedPath can hold an earlier valid location while the text shows an invalid one.
            _Button_Panel.EnableActionButton = validStatus;
            
            if (validStatus)
            {
                this.SelectedPath = ResilientPath.GetResilientPath(_Area_Location.Text);            
            }
        }

        private bool ValidateAreaLocation()
        {
            try
            {
                // Checks run in order and stop at the first failure: empty, not absolute, names an
                // existing file, drive root missing. For example, "Z:\work" with no Z drive passes
                // the first three and fails on its root "Z:\", which is put into the message.
                string location = ResilientPath.GetResilientPath(_Area_Location.Text);

                // Check if the entered text is empty.
                if (location.Length == 0)
                {
                    StatusMessage = SandboxExplorerResources.Error_enter_sandbox_location;
                    return false;
                }
                // Check if entered path is absolute or not.
                if (!com.ibm.team.foundation.dtos.PathUtil.IsValidAbsolutePath(location))
                {
                    StatusMessage = SandboxExplorerResources.Error_not_absolute_path_in_sandbox_location;
                    return false;
                }
                // Check if entered path consists any file as its name.
                if (File.Exists(location))
                {
                    StatusMessage = SandboxExplorerResources.Error_invalid_path_in_sandbox_location;
                    return false;
                }
                // Check if drive is invalid or not.
                DirectoryInfo rootDirectory = new DirectoryInfo(location).Root;
                if (!rootDirectory.Exists)
                {
                    StatusMessage = string.Format(SandboxExplorerResources.Error_invalid_drive_in_sandbox_location, rootDirectory);
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                // Path APIs throw on malformed text such as illegal characters; any such exception
                // is reported as an invalid path instead of escaping the text-changed handler.
                StatusMessage = SandboxExplorerResources.Error_invalid_path_in_sandbox_location;
                return false;
            }
        }      
    }
}
