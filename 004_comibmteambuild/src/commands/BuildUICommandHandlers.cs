/*
 * Builds the WPF command bindings for the build tree and the build definition menus. The execute
 * handlers that reach the server run the work through an OperationRunner, with progress on the
 * Visual Studio status bar. The result then comes back to a callback that reports errors, shows
 * messages or opens views. A build request takes two runs in a row: a server check, then the post,
 * and after that the definition's results are shown. The refresh bindings instead rebuild a folder
 * of the tree from its project area.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.data;
using com.ibm.team.build.menucontributions;
using com.ibm.team.build.resources;
using com.ibm.team.build.rest;
using com.ibm.team.build.ui;
using com.ibm.team.build.ui.editors.buildresult;
using com.ibm.team.build.util;
using com.ibm.team.feeds;
using com.ibm.team.feeds.model;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.common;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;

namespace com.ibm.team.build.commands
{
    /// <summary>
    /// The bindings of the build UI's commands with their handlers. The commands on a definition
    /// take its BuildDefinitionWrapper as parameter; the refresh commands take the tree view whose
    /// selected item is refreshed.
    /// </summary>
    public static class BuildUICommandHandlers
    {
        /// <summary>
        /// Enabled only while the tree view passed as parameter has a BuildTreeViewItem selected.
        /// The refresh goes to that item's parent, which RefreshFolder ignores when it is null or
        /// not a BuildTreeViewItem.
        /// </summary>
        public static CommandBinding CreateRefreshBuildDefinitionCommandBinding()
        {
            // A definition is refreshed with the definitions of its folder, which are fetched
            // together.
            return new CommandBinding(BuildUICommands.RefreshBuildDefinition,
                (s, e) => RefreshFolder(SelectedItem(e.Parameter) != null ? SelectedItem(e.Parameter).Parent as BuildTreeViewItem : null),
                (s, e) => e.CanExecute = SelectedItem(e.Parameter) != null);
        }

        public static CommandBinding CreateRefreshBuildsDefFolderCommandBinding()
        {
            // Unlike the definition refresh, the selected item is itself the folder that is
            // refreshed.
            return new CommandBinding(BuildUICommands.RefreshBuildDefinitionFolder,
                (s, e) => RefreshFolder(SelectedItem(e.Parameter)),
                (s, e) => e.CanExecute = SelectedItem(e.Parameter) != null);
        }

        public static CommandBinding CreateShowBuildResultsCommandBinding()
        {
            // CanExecuteOnDefinition disables the command unless the parameter is a
            // BuildDefinitionWrapper, so the cast in the execute handler always holds.
            return new CommandBinding(BuildUICommands.ShowBuildResults,
                (s, e) => BuildUtil.ShowBuildResults((BuildDefinitionWrapper)e.Parameter), CanExecuteOnDefinition);
        }

        public static CommandBinding CreateSearchTaggedBuildDetailsCommandBinding()
        {
            return new CommandBinding(BuildUICommands.SearchForTaggedBuilds, (s, e) =>
            {
                // The dialog is owned by the command's sender when that is a DependencyObject, and
                // starts with an empty answer.
                InputDialog dialog = new InputDialog(s as DependencyObject, BuildUIResources.SearchForTaggedBuilds_Title, BuildUIResources.SearchForTaggedBuilds_Message, String.Empty);
                // A cancelled dialog and an empty tag both show nothing; a tag here, unlike the
                // ShowBuildResults command, filters the results.
                if (dialog.ShowModalDialog() == true && !String.IsNullOrEmpty(dialog.Result))
                {
                    BuildUtil.ShowBuildResults((BuildDefinitionWrapper)e.Parameter, dialog.Result);
                }
            }, CanExecuteOnDefinition);
        }

        /// <summary>
        /// Opens the editor on the definition's latest build result.
        /// </summary>
        public static CommandBinding CreateOpenLatestBuildDetailsCommandBinding()
        {
            return new CommandBinding(BuildUICommands.OpenLatestBuildDetails, (s, e) =>
            {
                // Captured before the run so the completion callback can parent its dialogs to the
                // same element.
                DependencyObject parent = s as DependencyObject;
                OperationRunner<BuildDefinitionWrapper, List<BuildResultViewObject>> runner = new OperationRunner<BuildDefinitionWrapper, List<BuildResultViewObject>>(
                    new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, BuildUIResources.FetchingBuildData));
                // GetResults is given no tag, so every result of the definition is fetched and
                // sorted latest first; results[0] below is therefore the latest build.
                runner.Run((definition, monitor) => BuildResultViewObject.GetResults(definition, null, monitor), (BuildDefinitionWrapper)e.Parameter,
                    (definition, results, cancelled, error) =>
                    {
                        // The callback checks error first, then an empty list, then opens the
                        // editor; a cancelled run falls through every branch and does nothing.
                        if (error != null)
                        {
                            ExceptionHandler.Handle(parent, BuildUIResources.OpenLatestBuildDetails_Menu, BuildUIResources.FetchingBuildDataError, error);
                        }
                        else if (!cancelled && results.Count == 0)
                        {
                            // NoBuildResults is formatted with the definition's Id as its argument
                            // {0}.
                            MessageDialog.Info(parent, BuildUIResources.OpenLatestBuildDetails_Menu, String.Format(BuildUIResources.NoBuildResults, definition.Id));
                        }
                        else if (!cancelled)
                        {
                            // Opens the editor on the first entry, which is the latest build
                            // because GetResults returns its list latest first.
                            BuildResultEditViewController.OpenEditor(parent, results[0].Wrapper);
                        }
                    });
            }, CanExecuteOnDefinition);
        }

        /// <summary>
        /// Shows the request dialog of the registered build provider; after an OK the server is
        /// asked whether the request can be served, then it is posted and the definition's results
        /// are shown.
        /// </summary>
        public static CommandBinding CreateRequestBuildCommandBinding()
        {
            return new CommandBinding(BuildUICommands.RequestBuild, (s, e) =>
            {
                // The cast holds because the can-execute handler requires a BuildDefinitionWrapper
                // and a registered RequestBuildProvider.BuildProvider.
                BuildDefinitionWrapper definition = (BuildDefinitionWrapper)e.Parameter;
                RequestBuild dialog = RequestBuildProvider.BuildProvider.GetRequestBuild(s as DependencyObject, definition);
                // A provider may return no dialog; that, or any answer other than OK, ends the
                // command with nothing sent.
                if (dialog == null || WPFUtil.ShowModalDialog(dialog) != true)
                {
                    return;
                }
                // The request keeps the definition and copies the dialog's choices, so the later
                // post does not depend on the dialog.
                BuildReqDataWrapper request = new BuildReqDataWrapper(definition)
                {
                    PersonalBuild = dialog.IsPersonalBuild(),
                    NewModifiedProperties = dialog.GetNewModifiedProperties(),
                    RemovedProperties = dialog.GetRemovedProperties(),
                };
                OperationRunner<BuildReqDataWrapper, BuildRequestCheckingResultDTO> runner = new OperationRunner<BuildReqDataWrapper, BuildRequestCheckingResultDTO>(
                    new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, BuildUIResources.RequestBuildTitle));
                // The first run only asks the server whether the request can be served;
                // PostRequest is its callback and starts the second run, which posts.
                runner.Run((r, monitor) => BuildClient.DefaultInstance.BuildRequestCheck(Repository(r.RepoURL), r.Wrapper.ItemId), request, PostRequest);
            }, (s, e) => e.CanExecute = e.Parameter is BuildDefinitionWrapper && RequestBuildProvider.BuildProvider != null);
        }

        private static void PostRequest(BuildReqDataWrapper request, BuildRequestCheckingResultDTO check, bool cancelled, Exception error)
        {
            if (error != null)
            {
                // A failed check is reported and nothing is posted.
                ExceptionHandler.Handle(BuildUIResources.RequestBuildTitle, BuildUIResources.ErrorRequestingBuild, error);
                return;
            }
            // A cancelled check, or a check result the user declines or that is an error, stops
            // before the post.
            if (cancelled || !CanRequestBuild(check, request.DefintionID))
            {
                return;
            }
            OperationRunner<BuildReqDataWrapper, object> runner = new OperationRunner<BuildReqDataWrapper, object>(
                new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, BuildUIResources.RequestBuildTitle));
            // The post has no result to return, so the runner is typed with object and the
            // operation returns null.
            runner.Run((r, monitor) =>
            {
                BuildClient.DefaultInstance.PostBuildRequest(Repository(r.RepoURL), r.DefintionID, r.PersonalBuild, r.NewModifiedProperties, r.RemovedProperties);
                return null;
            }, request, (r, result, c, e) =>
            {
                if (e != null)
                {
                    ExceptionHandler.Handle(BuildUIResources.RequestBuildTitle, BuildUIResources.ErrorRequestingBuild, e);
                }
                else if (!c)
                {
                    // Only a post that neither failed nor was cancelled opens the definition's
                    // build results.
                    BuildUtil.ShowBuildResults(r.Wrapper);
                }
            });
        }

        /// <summary>
        /// An error of the check stops the request; warnings are shown and the user decides.
        /// </summary>
        private static bool CanRequestBuild(BuildRequestCheckingResultDTO check, string definitionId)
        {
            // A missing check, an empty CheckingResult or a missing code list lets the request go
            // ahead without asking the user.
            if (check == null || String.IsNullOrEmpty(check.CheckingResult) || check.ErrorCodes == null)
            {
                return true;
            }
            StringBuilder message = new StringBuilder();
            foreach (string code in check.ErrorCodes)
            {
                // Each code becomes one line, its message formatted with the definition id. For
                // two codes the user sees two lines.
                message.AppendLine(String.Format(CheckMessage(code), definitionId));
            }
            // The comparison is exact and case-sensitive; any other non-empty result, such as a
            // warning, goes to the yes/no question below.
            if ("ERROR".Equals(check.CheckingResult))
            {
                MessageDialog.Error(BuildUIResources.RequestBuildTitle, message.ToString());
                return false;
            }
            // The question defaults to No, so only an explicit Yes lets the post go ahead.
            return MessageDialog.YesNo(BuildUIResources.RequestBuildTitle, message.ToString() + BuildUIResources.RequestBuildAnyway, MessageBoxResult.No) == MessageBoxResult.Yes;
        }

        private static string CheckMessage(string code)
        {
            // Maps the server's check codes to localized messages that take the definition id as
            // {0}.
            switch (code)
            {
                case "NO_SUPPORT_ENGINES":
                    return BuildUIResources.NO_SUPPORTING_ENGINES;
                case "NO_ENGINES_SUPPORT_REQUESTS":
                    return BuildUIResources.NO_ENGINES_SUPPORT_REQUESTS;
                case "ENGINES_NOT_PROCESSING":
                    return BuildUIResources.ENGINES_NOT_PROCESSING;
                case "BUILD_ALREADY_IN_PROGRESS":
                    return BuildUIResources.BUILD_ALREADY_IN_PROGRESS;
                case "REQUEST_ALREADY_IN_QUEUE":
                    return BuildUIResources.REQUEST_ALREADY_IN_QUEUE;
                default:
                    // An unknown code gets the generic request error text.
                    return BuildUIResources.ErrorRequestingBuild;
            }
        }

        /// <summary>
        /// Adds a feed of the definition's builds to the feeds of its repository.
        /// </summary>
        public static CommandBinding CreateSubscribeToBuildFeedCommandBinding()
        {
            return new CommandBinding(BuildUICommands.SubscribeToBuildFeed, (s, e) =>
            {
                BuildDefinitionWrapper definition = (BuildDefinitionWrapper)e.Parameter;
                // The definition's repository supplies the feed's base URI and its name.
                ITeamRepository repository = Repository(definition.RepositoryURL);
                Channel channel = FeedFactory.DefaultInstance().CreateChannel();
                // The feed URL is the repository URI, then the feed service path, then three query
                // parameters: the build provider, the user-name parameter and the definition's
                // item id. The id is escaped with Uri.EscapeDataString so reserved characters
                // cannot break the query.
                channel.setUrl(repository.ConnectionInfo.RepositoryURI + FeedsConstants.SERVICE + FeedsConstants.URI_SEPARATOR + FeedsConstants.FEED_SERVICE_NAME
                    + FeedsConstants.URI_PARAMETER_SEPARATOR + FeedsConstants.PROVIDER_NAME + "=" + FeedsConstants.PROVIDER_BUILD
                    + FeedsConstants.PARAMETER_SEPARATOR + FeedsConstants.USER_NAME + "=" + FeedsConstants.USER_PARAMETER
                    + FeedsConstants.PARAMETER_SEPARATOR + "buildDefinitionId=" + Uri.EscapeDataString(definition.ItemId));
                channel.setTitle(String.Format(BuildUIResources.BuildFeedTitle, definition.Id));
                // The channel is filed at repository level under this repository's URI and name
                // before it is added.
                channel.Info.Level = Level.REPOSITORY;
                channel.Info.RepositoryId = repository.ConnectionInfo.RepositoryURI;
                channel.Info.RepositoryName = repository.ConnectionInfo.Name;
                FeedManager.getDefault().AddFeedToRepository(repository, channel);
            }, CanExecuteOnDefinition);
        }

        private static void CanExecuteOnDefinition(object sender, CanExecuteRoutedEventArgs e)
        {
            // Shared by the commands on a definition; it is what makes their casts of e.Parameter
            // hold.
            e.CanExecute = e.Parameter is BuildDefinitionWrapper;
        }

        private static ITeamRepository Repository(string repositoryUrl)
        {
            // Looks up the repository by its URL through the team platform's client; each caller
            // passes a URL kept on a wrapper.
            return TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryUrl);
        }

        private static BuildTreeViewItem SelectedItem(object treeView)
        {
            // Gives null when the parameter is not a TreeView or the selection is not a
            // BuildTreeViewItem, which disables both refresh commands.
            TreeView view = treeView as TreeView;
            return view != null ? view.SelectedItem as BuildTreeViewItem : null;
        }

        /// <summary>
        /// Fetches the children of an engines or definitions folder again: they are replaced by a
        /// placeholder, whose children are computed at once, as the tree computes them when the
        /// folder is expanded.
        /// </summary>
        private static void RefreshFolder(BuildTreeViewItem folder)
        {
            // A null folder, or one under no project area, is left as it is.
            ProjectAreaWorkingCopy projectArea = folder != null ? BuildUtil.GetProjectArea(folder) : null;
            if (projectArea == null)
            {
                return;
            }
            // The old children are removed first, so the new placeholder is not shown alongside
            // them.
            folder.Clear();
            BuildTreeViewDataProvider provider = new BuildTreeViewDataProvider(projectArea);
            // Engine folders and definition folders add different placeholders; every type other
            // than BUILD_ENGINES_FOLDER is treated as a definition folder.
            if (folder.Type == BuildTreeItemType.BUILD_ENGINES_FOLDER)
            {
                provider.AddBuildEngineFolderItemChildren(folder);
            }
            else
            {
                provider.AddBuildDefinitionFolderItemChildren(folder);
            }
            // Starts resolving the placeholder now instead of waiting for the folder to be
            // expanded.
            new PendingChildrenComputer(Dispatcher.CurrentDispatcher).StartPendingChildrenComputation(folder);
        }
    }
}
