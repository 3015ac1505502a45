/*
 * Command handler for the TrackStream command on a tree selection. The base CommandHandler
 * receives the tree and the command. The constructor reads the tree's selected item and, when its
 * handle is a stream working copy, keeps that stream and its repository. Execution starts tracking
 * that stream by its item id through the tracking utility. The error message names the stream.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.handlers
{
    public class TrackStreamCommandHandler : CommandHandler
    {
        private TreeView parent;
         
            private StreamWorkingCopy stream;

            private com.ibm.team.repository.common.ITeamRepository repository;
        private bool isCancellable = true;

        public TrackStreamCommandHandler(TreeView parentUI)
            : base(parentUI, SCMUILibraryCommands.TrackStream){
            this.parent = parentUI;
            // The selected item is read once, at construction, and cast to TreeItem. A handle that
            // is not a stream leaves stream and repository unset.
            TreeItem item = (TreeItem)parent.SelectedItem;
            object handle = item.Handle;
            if (handle is StreamWorkingCopy)
            {
                stream = (StreamWorkingCopy) handle;
                this.repository = stream.Repository;       
            }
        }

        public override string ActionTitle
        {
                get {
                     return SCMUIConstants.TRACK_STREAM_ACTION_NAME;
                }
        }

        protected override string ErrorMessage {
            get {
                 return string.Format(SCMUILibraryResources.TRACK_STREAM_FAILED_MESSAGE, stream.DTO.Name);
            }
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args) {
            // Takes the repository from the stream itself rather than from the repository field.
            // The sender is passed both as the source object and as the dependency object.
            TrackStreamWorksapceUtil.StartTracking(sender, sender as DependencyObject, this.stream.Repository,
                this.stream.DTO.ItemId, true);
        }
    }
}
