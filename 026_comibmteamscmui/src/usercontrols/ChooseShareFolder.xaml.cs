/*
 * Dialog that lets the user pick a local folder to share and a parent folder, or an existing
 * sandbox above it, to share it under. Browsing or leaving the text box runs
 * ComputePossibleSandboxes, which offers either the sandbox found above the folder or every parent
 * directory up to the root. Typing runs ComputeParent, which offers a single candidate and reports
 * errors in TopStackPanel. Both paths share shareFolder and enable the action button only after
 * putting a selected entry into AncestorComboBox. PerformAction then copies that entry into
 * SelectedSandbox.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using System.IO;
using com.ibm.team.foundation.core.io;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.filesystem.client;
using com.ibm.team.repository.common;
namespace com.ibm.team.scm.ui.usercontrols
{
    /// <summary>
    /// Interaction logic for ChooseShareFolder.xaml
    /// </summary>
    public partial class ChooseShareFolder : RTCDialog
    {
        /// <summary>
        /// Holds the trimmed text of the location box, written by both the browse and text-change
        /// handlers and read by both candidate computations.
        /// </summary>
        private string shareFolder;
        

        /// <summary>
        /// Property ShareFolder exposes the value from the _Folder_Location TextBox
        /// </summary>
        /// <returns></returns>
        public string ShareFolder
        {
            get
            {
                return this.shareFolder;
            }
            set
            {
                this.shareFolder = value;
            }
        }

        /// <summary>
        /// Property SelectedSandbox for the chosen sandbox
        /// </summary>
        public string SelectedSandbox { get; set; }

        public DependencyObject Parent
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="parent"></param>
        public ChooseShareFolder(DependencyObject parent)
        {
            this.InitializeComponent();
            this.Parent = parent;
            ButtonPanel.SetActionHandler(this);
            // Starts disabled because PerformAction reads AncestorComboBox.SelectedItem, and no
            // candidate exists until a folder has been chosen.
            ButtonPanel.EnableActionButton = false;
        }

        
        // Code to browse for an location
        private void OnBrowseLocation(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            // An empty SelectedPath means the browser does not start from any folder chosen
            // earlier.
            folderDialog.SelectedPath = string.Empty;
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Setting Text raises TextChanged, so if _Folder_Location_TextChanged is attached
                // to this box, ComputeParent runs first and ComputePossibleSandboxes below then
                // replaces its single candidate with the full list.
                this._Folder_Location.Text = folderDialog.SelectedPath;
                if (!string.IsNullOrEmpty(this._Folder_Location.Text))
                {
                    this.ShareFolder = this._Folder_Location.Text;
                    this.ShareFolder = this.ShareFolder.Trim();
                    ComputePossibleSandboxes();

                }
            }
        }

        /// <summary>
        /// Override IDialogAction for RTCDialog
        /// </summary>
        public override void PerformAction()
        {
            // Relies on the action button being enabled only after a combo entry was selected; the
            // chosen path string is stored for the caller before the base dialog handling runs.
            this.SelectedSandbox = this.AncestorComboBox.SelectedItem.ToString();
            base.PerformAction();
        }

        private void _Folder_Location_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text is ignored, so shareFolder keeps the previous value and the combo box and
            // button are left unchanged.
            if (!string.IsNullOrEmpty(this._Folder_Location.Text))
            {
                this.ShareFolder = this._Folder_Location.Text;
                this.ShareFolder = this.ShareFolder.Trim();
                this.ComputeParent();

            }
        }

        //This method computes the parent of the given folder.
        private void ComputeParent()
        {
            try
            {
                // An empty or non-existent path shows CHOOSE_VALID_FOLDER_MESSAGE and disables the
                // action.
                if (!string.IsNullOrEmpty(this.ShareFolder) && Directory.Exists(this.ShareFolder))
                {
                    // A folder that is already a sandbox cannot be shared; the error is shown and
                    // the button disabled, but the existing combo entries are left in place.
                    if (SandboxUtil.IsAnExistingSandbox(ResilientPath.GetResilientPath(this.ShareFolder)))
                    {
                        TopStackPanel.OnError(SCMUILibraryResources.EXISTING_SANDBOX_NO_SHARE);
                        this.ButtonPanel.EnableActionButton = false;
                    }
                    else
                    {
                        string parent = String.Empty;
                        //check if selected folder is part of a sandbox hierarchy
                        string anchestor = SandboxUtil.FindExistingSandboxInParentHieracrchy(this.ShareFolder);
                        // Example: if the lookup returns C:\work for C:\work\proj\src, the single
                        // candidate is C:\work; if it returns nothing, the candidate is
                        // C:\work\proj.
                        if (!string.IsNullOrEmpty(anchestor))
                        {
                            parent = anchestor;
                        }
                        else
                        {
                            //else choose its parent directory 
                            parent = ResilientPath.GetDirectoryName(this.ShareFolder);
                        }
                        //at this point, if anchestor is null, parent will hold the next parent directory
                        if (!string.IsNullOrEmpty(parent))
                        {
                            // Clearing before adding leaves exactly one candidate, so index 0 is
                            // the entry PerformAction will read.
                            AncestorComboBox.Items.Clear();
                            AncestorComboBox.Items.Add(parent);
                            AncestorComboBox.SelectedIndex = 0;
                            TopStackPanel.ClearError();
                            this.ButtonPanel.EnableActionButton = true;
                        }
                        else
                        {
                            this.ButtonPanel.EnableActionButton = false;
                        }
                    }


                }
                else
                {
                    TopStackPanel.OnError(SCMUILibraryResources.CHOOSE_VALID_FOLDER_MESSAGE);
                    ButtonPanel.EnableActionButton = false;                    
                }
            }
            catch (Exception)
            {
                // Any exception from the path or sandbox checks only disables the action; no
                // message is shown.
                ButtonPanel.EnableActionButton = false;
            }
        }

        //This method checks whether the given folder is a part of existing sandbox hierarchy or not.
        private void ComputePossibleSandboxes()
        {
            // Clearing and disabling up front means every early exit or exception leaves no
            // candidate and no runnable action.
            AncestorComboBox.Items.Clear();
            ButtonPanel.EnableActionButton = false;
            try
            {
                // Unlike ComputePossibleSandboxes' caller path through ComputeParent, an existing
                // sandbox here silently yields an empty list with no error message.
                if (!string.IsNullOrEmpty(this.ShareFolder) && Directory.Exists(this.ShareFolder)
                    && !SandboxUtil.IsAnExistingSandbox(ResilientPath.GetResilientPath(this.ShareFolder)))
                {
                    string ancestor = SandboxUtil.FindExistingSandboxInParentHieracrchy(this.ShareFolder);
                    if (ancestor != null)
                    {
                        // A sandbox above the folder becomes the only candidate, and no plain
                        // parent directories are listed.
                        AncestorComboBox.Items.Add(ancestor);
                        AncestorComboBox.SelectedIndex = 0;
                        ButtonPanel.EnableActionButton = true;
                    }

                    else
                    {
                        string parent = string.Empty;
                        parent = ResilientPath.GetDirectoryName(this.ShareFolder);
                        if (!string.IsNullOrEmpty(parent))
                        {
                            AncestorComboBox.Items.Add(parent);
                            // Walks up to the root. For C:\a\b\c the list becomes C:\a\b, C:\a,
                            // C:\. The loop stops when GetDirectoryName returns null, and
                            // ResilientPath.Contains keeps repeated paths out.
                            while ((parent = ResilientPath.GetDirectoryName(parent)) != null)
                            {
                                if (!ResilientPath.Contains(AncestorComboBox.Items, parent))
                                {
                                    AncestorComboBox.Items.Add(parent);
                                }
                            }
                            // Index 0 preselects the immediate parent directory.
                            AncestorComboBox.SelectedIndex = 0;
                            ButtonPanel.EnableActionButton = true;
                        }

                    }


                }
                else
                {
                    ButtonPanel.EnableActionButton = false;
                }
            }
            catch (Exception)
            {
                ButtonPanel.EnableActionButton = false;
            }
        }

        private void _Folder_Location_LostFocus(object sender, RoutedEventArgs e)
        {
            // Rebuilds the full candidate list once typing is finished, replacing the single entry
            // ComputeParent offered.
            this.ComputePossibleSandboxes();
        }

    }
}
