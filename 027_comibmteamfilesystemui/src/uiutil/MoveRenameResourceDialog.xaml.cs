/*
 * Dialog for resolving a conflicted resource by choosing a new parent folder, a new name, or both.
 * The constructor wraps the conflict in a single MoveResourceData item, which is bound through
 * DataContext. OnMove and OnRename each open a child dialog and store the outcome in
 * newParent/newParentFolderId or newName, which callers read through the public properties. Each
 * handler looks at the other's stored choice to decide whether the action button stays enabled and
 * whether to show a warning or an error. The row's Decorator is rebuilt to preview the destination
 * path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using com.ibm.team.foundation.ui.dialogs;
using System.IO;
using System.ComponentModel;
using System.Windows;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.io;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.repository;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.scm.client;
using com.ibm.team.filesystem.rest.client.conflict;

namespace com.ibm.team.filesystem.ui.uiutil
{
    /// <summary>
    /// Interaction logic for MoveRenameResourceDialog.xaml
    /// </summary>
    public partial class MoveRenameResourceDialog : RTCDialog
    {
        readonly private string sandbox;
        readonly private string repositoryUrl;
        readonly private string workspaceId;
        /// <summary>
        /// The one item shown in the dialog's list. OnMove and OnRename compare against its
        /// original ParentPath and Name, and update its DisplayName and Decorator.
        /// </summary>
        readonly private MoveResourceData data;
        /// <summary>
        /// Repository path of the chosen new parent. It is set only when OnMove accepts a path
        /// different from the original parent; null means no move.
        /// </summary>
        private string newParent = null;
        private string newParentFolderId = null;
        /// <summary>
        /// Chosen new name. It is set only when OnRename gets a non-empty name different from the
        /// original; null means no rename.
        /// </summary>
        private string newName = null;

        /// <summary>
        /// Null until OnMove accepts a different parent folder, and reset to null when the original
        /// parent is chosen again.
        /// </summary>
        public string NewParentFolderID {
            get { return this.newParentFolderId; }
        }

        public string NewName
        {
            get { return this.newName; }
        }

        /// <summary>
        /// Constructor
        /// 
        /// </summary>
        public MoveRenameResourceDialog(DependencyObject parent, string sandbox, string repositoryUrl, string workspaceId, ConflictedChangeDTO conflict)
        {
            InitializeComponent();
            WPFUtil.ParentToWin32Window(parent, this);

            ButtonPanel.SetActionHandler(this);
            // The action button starts disabled. Only OnMove or OnRename enable it, once a
            // differing move or rename exists.
            ButtonPanel.EnableActionButton = false;
            ButtonPanel.EnableCancelButton = true;

            this.sandbox = sandbox;
            this.repositoryUrl = repositoryUrl;
            this.workspaceId = workspaceId;

            data = new MoveResourceData(conflict);

            DataContext = new ObservableCollection<MoveResourceData>() { data };
        }

        private void OnMove(object sender, RoutedEventArgs e)
        {
            try
            {
                ITeamRepository teamRepository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryUrl);
                // The folder picker is opened on the conflicted item's component in this
                // workspace.
                RepositoryFileSelectionDialog dialog = new RepositoryFileSelectionDialog(Parent, teamRepository, workspaceId, data.DTO.ComponentItemId, null);
                WPFUtil.ShowModalDialog(dialog);
                // DialogResult is a nullable bool, so closing the picker without confirming leaves
                // every stored choice untouched.
                if (dialog.DialogResult == true)
                {
                    TopStackPanel.ClearError();
                    string tempPath = dialog.SelectedPath;
                    // An invalid path falls to the else branch, which leaves any earlier newParent
                    // and newParentFolderId as they were.
                    if (ResilientPath.ValidateRepositoryPath(tempPath))
                    {
                        // Choosing the item's current parent counts as no move. For ParentPath
                        // "src/a", picking "src/a" clears the move, and the button stays on only
                        // if a differing rename is pending.
                        if (ResilientPath.Equals(tempPath, data.ParentPath))
                        {
                            newParent = null;
                            newParentFolderId = null;
                            if (!String.IsNullOrEmpty(newName) && !newName.Equals(data.Name))
                            {
                                //if no valid folder is selected, set error message but still keep it as it changed rename 
                                TopStackPanel.OnWarning(FilesystemUIResources.ConflictedResourceMove_Message_1);
                                ButtonPanel.EnableActionButton = true;
                            }
                            else
                            {
                                ButtonPanel.EnableActionButton = false;
                                TopStackPanel.OnError(FilesystemUIResources.ConflictedResourceMove_Message_2);
                            }
                        }
                        else
                        {
                            newParent = tempPath;

                            newParentFolderId = dialog.SelectedResource.ItemId;
                            // The row shows the chosen folder path until a later rename resets it
                            // to the full path.
                            data.DisplayName = tempPath;
                            if (!String.IsNullOrEmpty(newName))
                            {
                                // The preview combines the new parent with the pending new name,
                                // or with the original name when no rename is pending (next
                                // branch).
                                data.Decorator = String.Format(FilesystemUIResources.ConflictedResourceMoveDecorator, ResilientPath.CombineRepositoryPath(newParent, newName));
                            }
                            else
                            {
                                data.Decorator = String.Format(FilesystemUIResources.ConflictedResourceMoveDecorator, ResilientPath.CombineRepositoryPath(newParent, data.Name));
                            }
                            ButtonPanel.EnableActionButton = true;
                        }
                    }
                    else
                    {
                        // The invalid-path case follows the same rule as choosing the unchanged
                        // parent: it stays actionable only when a differing rename exists.
                        if (!String.IsNullOrEmpty(newName) && !newName.Equals(data.Name))
                        {
                            //if it's not valid repository path set error message but still keep it as it changed rename 
                            TopStackPanel.OnWarning(FilesystemUIResources.ConflictedResourceMove_Message_3);
                            ButtonPanel.EnableActionButton = true;
                        }
                        else
                        {
                            ButtonPanel.EnableActionButton = false;
                            TopStackPanel.OnError(FilesystemUIResources.ConflictedResourceMove_Message_4);
                        }
                    }
                }
            }
            catch (Exception x)
            {
                ExceptionHandler.HandleException(this, Title, FilesystemUIResources.ConflictedResourceMove_Message_5, x);
            }
        }

        private void OnRename(object sender, RoutedEventArgs e)
        {
            try
            {
                // The rename prompt starts with the item's current name.
                InputDialog dialog = new InputDialog(this, FilesystemUIResources.ConflictedResourceMove_RenameTitle, FilesystemUIResources.ConflictedResourceMove_RenameMessage, data.Name);
                WPFUtil.ShowModalDialog((dialog));
                // A null or empty result, from cancelling or clearing the text, is treated in the
                // else branch as undoing the rename.
                if (!String.IsNullOrEmpty(dialog.Result))
                {
                    TopStackPanel.ClearError();
                    string tempName = dialog.Result;
                    if (tempName.Equals(data.Name))
                    {
                        // Typing the original name back cancels the rename. The dialog stays
                        // actionable only when a move to a different parent is pending.
                        newName = null;
                        //if the name is unchanged, set a warning message but still keep it as it changed move 
                        if (!String.IsNullOrEmpty(newParent) && !ResilientPath.Equals(newParent, data.ParentPath))
                       {
                            TopStackPanel.OnWarning(FilesystemUIResources.ConflictedResourceMove_Message_6);
                            ButtonPanel.EnableActionButton = true;
                        }
                        else //if no valid name is entered, set error message 
                        {
                            ButtonPanel.EnableActionButton = false;
                            TopStackPanel.OnError(FilesystemUIResources.ConflictedResourceMove_Message_7);
                        }
                    }
                    else
                    {
                        newName = tempName;
                        // The displayed path goes back to the original full path, replacing any
                        // folder path OnMove showed.
                        data.DisplayName = data.FullPath;

                        if (!String.IsNullOrEmpty(newParent))
                        {
                            // A pending move takes precedence over the original parent when
                            // building the preview path.
                            data.Decorator = String.Format(FilesystemUIResources.ConflictedResourceMoveDecorator, ResilientPath.CombineRepositoryPath(newParent, newName));
                        }
                        else
                        {
                            data.Decorator = String.Format(FilesystemUIResources.ConflictedResourceMoveDecorator, ResilientPath.CombineRepositoryPath(data.ParentPath, newName));
                        }
                        ButtonPanel.EnableActionButton = true;
                    }
                }
                else
                {
                    // Clearing the rename follows the same rule as entering the unchanged name.
                    newName = null;
                    if (!String.IsNullOrEmpty(newParent) && !ResilientPath.Equals(newParent, data.ParentPath))
                    {
                        //if empty invalid name is entered change to undo rename, set a warning message but still keep it as it changed move 
                        TopStackPanel.OnWarning(FilesystemUIResources.ConflictedResourceMove_Message_8);
                        ButtonPanel.EnableActionButton = true;
                    }
                    else
                    {
                        //if empty invalid name is entered, disable the OK button and set error message 
                        ButtonPanel.EnableActionButton = false;
                        TopStackPanel.OnError(FilesystemUIResources.ConflictedResourceMove_Message_9);
                    }
                }
            }
            catch (System.Exception rx)
            {
                ExceptionHandler.HandleException(this, Title, FilesystemUIResources.ConflictedResourceMove_Message_10, rx);
            }
        }

        /// <summary>
        /// Data of the conflicted resource shown in the list
        /// 
        /// </summary>
        internal class MoveResourceData : INotifyPropertyChanged
        {
            private string displayName;
            private string decorator;

            // Constructor
            public MoveResourceData(ConflictedChangeDTO dto)
            {
                this.DTO = dto;
                if (FilesystemClient.IsFolder(dto))
                {
                    Icon = "images\\folder_obj.gif";
                }
                else
                {
                    Icon = "images\\file_obj.gif";
                }
                if (dto.Path != null && dto.Path.Segments != null)
                {
                    // Segments are joined with '/'. For example, ["src","a","b.txt"] gives
                    // FullPath "src/a/b.txt", ParentPath "src/a" and Name "b.txt".
                    this.FullPath = String.Join( System.IO.Path.AltDirectorySeparatorChar.ToString(), dto.Path.Segments);
                    // ParentPath joins all segments but the last, so a single segment has the
                    // empty parent.
                    this.ParentPath = String.Join(System.IO.Path.AltDirectorySeparatorChar.ToString(), dto.Path.Segments, 0, dto.Path.Segments.Length - 1);
                    this.Name = dto.Path.Segments[dto.Path.Segments.Length - 1];
                    this.DisplayName = FullPath;
                }
                
            }
            

            /// <summary>
            /// Relative image path picked by whether the DTO is a folder.
            /// </summary>
            public string Icon { get; set; }

            public static string OverlayIcon
            {
                get
                {
                    return "images\\merconflic_ovr.gif";
                }
            }

            public string FullPath { get; set; }

            public string ParentPath{ get; set; }

            public string Name { get; set; }

            public ConflictedChangeDTO DTO { get; set; }

            /// <summary>
            /// DisplayName and Decorator raise PropertyChanged so the bound row refreshes when
            /// OnMove or OnRename change them. The other properties are set only in the constructor
            /// and raise no notification.
            /// </summary>
            public string DisplayName
            {
                get
                {
                    return this.displayName;
                }

                set
                {
                    this.displayName = value;
                    NotifyPropertyChanged("DisplayName");
                }
            }
            
            public string Decorator
            {
                get
                {
                    return this.decorator;
                }
                set
                {
                    this.decorator = value;
                    NotifyPropertyChanged("Decorator");
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void NotifyPropertyChanged(String propertyName)
            {
                // Raises the event only when something has subscribed, such as the WPF binding.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

        }

    }
}
