/*
 * Command handler that starts tracking for one stream or workspace, captured as a WorkspaceWrapper
 * when the handler is built. The base CommandHandler takes the parent and the routed command. This
 * class supplies the action title and an error message that names the wrapper. On execute it
 * resolves the repository from the wrapper's URL and hands the item id and stream flag to
 * TrackStreamWorksapceUtil.StartTracking.
 */
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.handlers {
    public class TrackInPendingChangeCommandHandler : CommandHandler {
        private readonly WorkspaceWrapper wrapper;

        public TrackInPendingChangeCommandHandler(DependencyObject parent, RoutedUICommand command,
                                                  WorkspaceWrapper workspaceWrapper)
            : base(parent, command) {
            wrapper = workspaceWrapper;
        }

        public override string ActionTitle {
            get {
                return SCMUILibraryResources.TrackInPendingChanges;
            }
        }

        /// <summary>
        /// The resource is picked by IsStream and used as a format string, with the wrapper's name
        /// as its only argument.
        /// </summary>
        protected override string ErrorMessage {
            get {
                string errorTitle = wrapper.IsStream
                                        ? SCMUILibraryResources.TRACK_STREAM_FAILED_MESSAGE
                                        : SCMUILibraryResources.TRACK_WORKSPACE_FAILED_MESSAGE;
                return string.Format(errorTitle, wrapper.Name);
            }
        }

        /// <summary>
        /// The sender is passed twice: once as is, and once cast to DependencyObject, which gives
        /// null if the sender is not one.
        /// </summary>
        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args) {
            var repository =
                TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);
            TrackStreamWorksapceUtil.StartTracking(sender, sender as DependencyObject, repository, wrapper.ItemId,
                                                   wrapper.IsStream);
        }
    }
}
