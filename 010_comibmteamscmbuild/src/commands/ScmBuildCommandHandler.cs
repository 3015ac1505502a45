using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.events;
using com.ibm.team.build.rest;
using com.ibm.team.build.ui;
using com.ibm.team.build.util;
using com.ibm.team.filesystem.changeset;
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.filesystem.changeset.ui;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.client.@internal.infrastructure;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.process.ui;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.repository.dtos;
using com.ibm.team.scm.build.ui;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.wizards.newrepositoryworkspace;
using com.ibm.team.scm.ui.wizards.newstream;
using RequestBuild = com.ibm.team.scm.build.ui.RequestBuild;

namespace com.ibm.team.scm.build.commands
{
    /// <summary>
    /// Create command handlers for the Build Explorer.
    /// </summary>
    public class ScmBuildCommandHandler
    {

        /// <summary>
        /// Binds the ShowChangesForBuild command; the returned binding must be added to an
        /// element's CommandBindings for the handlers below to receive the routed events. Every
        /// Create…CommandBinding method in this class follows the same pattern with its own pair of
        /// handlers.
        /// </summary>
        public static CommandBinding CreateShowChangesCommandBinding()
        {
            return new CommandBinding(ScmBuildCommands.ShowChangesForBuild, CmdExecuted_ShowChangesForBuild,
                CmdCanExecute_ShowChangesForBuild);
        }

        private static void CmdCanExecute_ShowChangesForBuild(object sender, CanExecuteRoutedEventArgs e)
        {
            BuildResultWrapper build = e.Parameter as BuildResultWrapper;
            // Enabled only for a completed build that records a previous build, because the worker
            // compares this build's snapshot against the previous build's snapshot; a null
            // PreviousBuild leaves nothing to compare against.
            e.CanExecute = (build != null && BuildResultWrapper.IsCompleted(build) && build.PreviousBuild != null);
        }

        private static void CmdExecuted_ShowChangesForBuild(object sender, ExecutedRoutedEventArgs e)
        {
            BuildResultWrapper build = e.Parameter as BuildResultWrapper;
            // Repeats the CanExecute test so that an execution without a prior CanExecute query
            // still cannot start the worker with an unusable parameter.
            if (build == null || !BuildResultWrapper.IsCompleted(build) || build.PreviousBuild == null)
            {
                return;
            }
            // A modal progress dialog with no owner window; the worker reports progress through
            // the monitor it is handed, and WorkerCompletedShowChanges receives the
            // ChangeSetConfigInput it returns, or null when a lookup failed.
            IProgressViewer viewer = new ProgressMonitorDialog(null, BuildUIResourceUtil.ShowChangesForBuild);
            OperationRunner<BuildResultWrapper, ChangeSetConfigInput> runner
                = new OperationRunner<BuildResultWrapper, ChangeSetConfigInput>(viewer);
            runner.Run(WorkerRunShowChanges, build, WorkerCompletedShowChanges);
        }

        /// <summary>
        /// Re-reads the current and previous build results, loads the snapshot of each and builds a
        /// comparison whose A side is the current build's snapshot and whose B side is the previous
        /// build's. Returns null instead of throwing when the builds cannot be read, the previous
        /// build has no contributions id, or either snapshot is missing; the completion handler
        /// turns that null into an error dialog.
        /// </summary>
        private static ChangeSetConfigInput WorkerRunShowChanges(BuildResultWrapper argument, IProgressMonitor monitor)
        {
            try
            {
                if (argument != null)
                {
                    // Progress is measured in 160 units: 10 for resolving the repository, 50 for
                    // reading both results and 50 for each snapshot, so 10 + 50 + 50 + 50 reaches
                    // the full 160 on the success path.
                    monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResourceUtil.FetchingBuildData, 160);

                    ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(argument.RepositoryURL);
                    monitor.Worked(10);
                    // Both ids are read in one request; the code relies on the current build
                    // coming back at index 0 and the previous one at index 1.
                    string[] buildResultIds = { argument.ItemId, argument.PreviousBuild };
                    List<BuildResultWrapper> buildResults = BuildClient.GetBuildResults(repo, argument.BuildDefinitonItemId, buildResultIds, null);
                    monitor.Worked(50);

                    // Anything other than exactly two results, for example only one when the
                    // previous build can no longer be read, ends the operation with null.
                    if (buildResults == null || buildResults.Count != 2)
                    {
                        return null;
                    }

                    // The argument is replaced by the freshly read wrapper so later steps use the
                    // server's contributions ids, and the previous build's contributions id is
                    // copied onto it because the previous snapshot is later looked up from that
                    // property.
                    argument = buildResults[0];
                    argument.PreviousBuildResultContributionsItemId = buildResults[1].BuildResultContributionsItemId;
                    // An empty id means the previous build recorded no contributions, so there is
                    // no snapshot on that side to compare.
                    if (String.IsNullOrEmpty(argument.PreviousBuildResultContributionsItemId))
                    {
                        return null;
                    }
                    // Snapshot B belongs to the current build and snapshot A to the previous one;
                    // each lookup is worth 50 progress units.
                    BuildSnapshotWrapper snapWrapperB = BuildClient.DefaultInstance.GetBuildSnapshotWrapper(repo, argument.BuildResultContributionsItemId);
                    monitor.Worked(50);
                    if (snapWrapperB == null)
                    {
                        return null;
                    }
                    BuildSnapshotWrapper snapWrapperA = BuildClient.DefaultInstance.GetBuildSnapshotWrapper(repo, argument.PreviousBuildResultContributionsItemId);
                    monitor.Worked(50);
                    if (snapWrapperA == null)
                    {
                        return null;
                    }
                    string repoURL = argument.RepositoryURL;
                    string contexID = snapWrapperB.ItemId;
                    // The context is the current build's snapshot, identified as a baseline set.
                    string contexIDType = "baselineset";
                    // Group names are the snapshot labels with their leading snapshot prefix
                    // removed; a label without that prefix yields an empty name.
                    string workspaceNameB = ExtractSnapshotName(snapWrapperB.Label);
                    string workspaceNameA = ExtractSnapshotName(snapWrapperA.Label);

                    // contextA holds the current build's snapshot (snapWrapperB) and contextB the
                    // previous one, matching the name order passed to GetCEConfig, where the
                    // current build's name is also the A name.
                    ParmsContext contextA = new ParmsContext { itemId = snapWrapperB.ItemId, repositoryUrl = snapWrapperB.RepositoryURL, type = "baselineset" };
                    ParmsContext contextB = new ParmsContext { itemId = snapWrapperA.ItemId, repositoryUrl = snapWrapperA.RepositoryURL, type = "baselineset" };
                    // Passing both owning workspace ids lets GetCEConfig set a shared workspace or
                    // stream context when both snapshots were taken from the same workspace.
                    return GetCEConfig(repoURL, contexID, contexIDType, workspaceNameB, workspaceNameA, contextA, contextB,
                        snapWrapperB.OwningWorkspaceItemId, snapWrapperA.OwningWorkspaceItemId);
                }
                return null;
            }
            finally
            {
                // Runs on the early null returns and when an exception escapes, so the monitor is
                // finished on those paths too; BeginWork is only called when the argument is
                // non-null.
                monitor.Done();
            }
        }

        /// <summary>
        /// Runs after the worker with its argument, result and the cancel and exception flags. A
        /// cancellation shows nothing, an exception goes to ExceptionHandler, and a null result,
        /// meaning a lookup in the worker came back empty, is shown as a generic error; otherwise
        /// the change set explorer opens the comparison. The outer catch reports failures while
        /// opening the view the same way as worker failures.
        /// </summary>
        private static void WorkerCompletedShowChanges(BuildResultWrapper argument, ChangeSetConfigInput result, bool isCanceled, Exception exception)
        {
            try
            {
                if (isCanceled)
                {
                    return;
                }

                if (exception != null)
                {
                    ExceptionHandler.Handle(BuildUIResourceUtil.ShowChangesForBuild, BuildUIResourceUtil.ErrorShowingChanges, exception);
                    return;
                }

                if (result == null)
                {
                    MessageDetails messageDetails
                        = new MessageDetails(BuildUIResourceUtil.ErrorShowingChanges);
                    MessageDialog.Error(null, BuildUIResourceUtil.ShowChangesForBuild, messageDetails);
                    return;
                }

                ChangeSetView.ShowChangeSets(result);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle(BuildUIResourceUtil.ShowChangesForBuild, BuildUIResourceUtil.ErrorShowingChanges, e);
            }
        }


        /// <summary>
        /// Binds the new-workspace command; it shares WorkerRunGetBuildSnapshot with the new-stream
        /// command and differs only in its completion handler.
        /// </summary>
        public static CommandBinding CreateNewWorkspaceCommandBinding()
        {
            return new CommandBinding(ScmBuildCommands.NewWorksapceFromBuild, CmdExecuted_NewWorksapceFromBuild,
                CmdCanExecute_NewWorksapceFromBuild);
        }


        private static void CmdCanExecute_NewWorksapceFromBuild(object sender, CanExecuteRoutedEventArgs e)
        {
            BuildResultWrapper build = e.Parameter as BuildResultWrapper;
            // A personal or unfinished build disables the command; the same three-part test guards
            // the new-stream, compare-with-workspace and compare-with-latest-in-stream commands.
            if (build == null || build.PersonalBuild || !BuildResultWrapper.IsCompleted(build))
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }


        private static void CmdExecuted_NewWorksapceFromBuild(object sender, ExecutedRoutedEventArgs e)
        {
            // The try/finally marks the routed event handled even when the guard returns early, so
            // it does not keep routing to outer bindings once this handler has run.
            try
            {
                BuildResultWrapper build = e.Parameter as BuildResultWrapper;
                if (build == null || build.PersonalBuild || !BuildResultWrapper.IsCompleted(build)) { return; }

                // The progress dialog uses the new-stream title, shared with the new-stream
                // command; the worker returns the snapshot's BaselineSet or null.
                IProgressViewer viewer = new ProgressMonitorDialog(null, BuildUIResourceUtil.NewStreamFromBuild);
                OperationRunner<BuildResultWrapper, BaselineSet> runner = new OperationRunner<BuildResultWrapper, BaselineSet>(viewer);
                runner.Run(WorkerRunGetBuildSnapshot, build, WorkerCompletedCreateNewWorksapce);
            }
            finally
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Opens the new repository workspace wizard seeded with the snapshot's baseline set. A
        /// null result, meaning the build had no usable snapshot or the baseline set was not found
        /// among its owner's baselines, is shown as a warning rather than as an error.
        /// </summary>
        private static void WorkerCompletedCreateNewWorksapce(BuildResultWrapper argument, BaselineSet result, bool isCanceled, Exception exception)
        {
            try
            {
                if (isCanceled)
                {
                    return;
                }

                if (exception != null)
                {
                    ExceptionHandler.Handle(BuildUIResourceUtil.NewWorksapceFromBuild, BuildUIResourceUtil.ErrorCreatingWorkspace, exception);
                    return;
                }

                if (result == null)
                {
                    MessageDialog.Warn(null, BuildUIResourceUtil.NewWorksapceFromBuild, BuildUIResourceUtil.CannotCreateNewWorkspaceFromBuild);
                    return;
                }

                // The repository is resolved again from the argument's URL because the worker
                // returns only the baseline set, not the repository it used.
                ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(argument.RepositoryURL);
                NewRepositoryWorkspaceWizardController controller = new NewRepositoryWorkspaceWizardController(null, repo, result);
                controller.Show();
            }
            catch (Exception exception2)
            {
                ExceptionHandler.Handle(BuildUIResourceUtil.NewWorksapceFromBuild, BuildUIResourceUtil.ErrorCreatingWorkspace, exception2);
            }
        }

        /// <summary>
        /// Binds the new-stream command to the same snapshot worker as the new-workspace command.
        /// </summary>
        public static CommandBinding CreateNewStreamCommandBinding()
        {
            return new CommandBinding(ScmBuildCommands.CreateNewStream, CmdExecuted_NewStreamFromBuild,
                CmdCanExecute_NewStreamFromBuild);
        }

        private static void CmdCanExecute_NewStreamFromBuild(object sender, CanExecuteRoutedEventArgs e)
        {
            BuildResultWrapper build = e.Parameter as BuildResultWrapper;
            if (build == null || build.PersonalBuild || !BuildResultWrapper.IsCompleted(build))
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }

        private static void CmdExecuted_NewStreamFromBuild(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                BuildResultWrapper build = e.Parameter as BuildResultWrapper;
                if (build == null || build.PersonalBuild || !BuildResultWrapper.IsCompleted(build))
                {
                    return;
                }
                // Same worker as the new-workspace command; only the completion handler differs,
                // opening the stream wizard instead.
                IProgressViewer viewer = new ProgressMonitorDialog(null, BuildUIResourceUtil.NewStreamFromBuild);
                OperationRunner<BuildResultWrapper, BaselineSet> runner = new OperationRunner<BuildResultWrapper, BaselineSet>(viewer);
                runner.Run(WorkerRunGetBuildSnapshot, build, WorkerCompletedCreateNewStream);
            }
            finally
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Finds the BaselineSet that stands for a build's snapshot: re-reads the build result,
        /// loads its snapshot, then scans the baselines of the snapshot's owning workspace for one
        /// whose item id equals the snapshot's item id. Returns null when the build cannot be read,
        /// the snapshot or either of its ids is missing, or no baseline set matches. Of the 160
        /// progress units, 10, 50, 50 and a 30-unit sub-monitor are used here.
        /// </summary>
        private static BaselineSet WorkerRunGetBuildSnapshot(BuildResultWrapper resultWrapper, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResourceUtil.FetchingBuildData, 160);
                ITeamRepository teamRepository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(resultWrapper.RepositoryURL);
                monitor.Worked(10);

                string[] buildResultIds = { resultWrapper.ItemId };
                // Exactly one result is required, so a build that can no longer be read by its id
                // yields null here.
                List<BuildResultWrapper> buildResults = BuildClient.GetBuildResults(teamRepository, resultWrapper.BuildDefinitonItemId, buildResultIds, null);
                monitor.Worked(50);

                if (buildResults == null || buildResults.Count != 1)
                {
                    return null;
                }

                // From here on the freshly read wrapper supplies the contributions id used for the
                // snapshot lookup.
                resultWrapper = buildResults[0];

                BuildSnapshotWrapper snapshotWrapper = BuildClient.DefaultInstance.GetBuildSnapshotWrapper(teamRepository, resultWrapper.BuildResultContributionsItemId);
                monitor.Worked(50);
                // Both ids are needed: the owning workspace id selects which baselines to list and
                // the snapshot id is the key matched in the loop below.
                if (snapshotWrapper == null || snapshotWrapper.ItemId == null || snapshotWrapper.OwningWorkspaceItemId == null)
                {
                    return null;
                }


                /*
                 * Look up the baselines of the workspace that owns the snapshot to find the baseline set with the id
                 * of the snapshot.
                 */
                BaselineSet[] baselines = ScmClient.DefaultInstance.GetBaselines(teamRepository, snapshotWrapper.OwningWorkspaceItemId,
                      new SubProgressMonitor(monitor, 30));

                // Linear scan returning the first baseline set whose id equals the snapshot's; no
                // match falls through to null, which the completion handlers show as a
                // cannot-create warning.
                foreach (BaselineSet baselineSet in baselines)
                {
                    if (snapshotWrapper.ItemId.Equals(baselineSet.ItemId))
                    {

                        return baselineSet;
                    }
                }
                return null;
            }
            finally
            {
                monitor.Done();
            }
        }


        /// <summary>
        /// Opens the new stream wizard for the snapshot's baseline set; the argument is not read.
        /// Cancellation ends quietly, exceptions go to ExceptionHandler and a null result gives a
        /// warning.
        /// </summary>
        private static void WorkerCompletedCreateNewStream(Wrapper argument, BaselineSet result, bool isCanceled, Exception exception)
        {
            try
            {
                if (isCanceled)
                {
                    return;
                }

                if (exception != null)
                {
                    ExceptionHandler.Handle(BuildUIResourceUtil.NewStreamFromBuild, BuildUIResourceUtil.ErrorCreatingStream, exception);
                    return;
                }

                if (result == null)
                {
                    MessageDialog.Warn(null, BuildUIResourceUtil.NewStreamFromBuild, BuildUIResourceUtil.CannotCreateNewStreamFromBuild);
                    return;
                }

                NewStreamWizardController controller = new NewStreamWizardController(null, result);
                controller.Show();
            }
            catch (Exception exception2)
            {
                ExceptionHandler.Handle(BuildUIResourceUtil.NewStreamFromBuild, BuildUIResourceUtil.ErrorCreatingStream, exception2);
            }
        }

        /// <summary>
        /// Binds the command that compares a build's snapshot with a workspace or stream the user
        /// picks.
        /// </summary>
        public static CommandBinding CreateCompareWithWorkspaceOrStreamCommandBinding()
        {
            return new CommandBinding(ScmBuildCommands.CompareWithWorkspaceOrStream, CmdExecuted_CompareWithWorksapceOrStream,
                CmdCanExecute_CompareWithWorksapceOrStream);
        }


        private static void CmdCanExecute_CompareWithWorksapceOrStream(object sender, CanExecuteRoutedEventArgs e)
        {
            BuildResultWrapper build = e.Parameter as BuildResultWrapper;
            if (build == null || build.PersonalBuild || !BuildResultWrapper.IsCompleted(build))
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }


        private static void CmdExecuted_CompareWithWorksapceOrStream(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                BuildResultWrapper build = e.Parameter as BuildResultWrapper;
                if (build == null || build.PersonalBuild || !BuildResultWrapper.IsCompleted(build)) { return; }

                // Asks for the workspace or stream to compare with before any progress dialog
                // opens; a null choice ends the command without starting the worker.
                BasicWorkspaceDetails workspaceDetails = Util.GetSelectedWorkspaceOrStream(build, false);
                if (workspaceDetails == null) { return; }

                // The worker unpacks index 0 as the build and index 1 as the chosen workspace
                // details, so the order here must match.
                object[] workPackage = { build, workspaceDetails };
                IProgressViewer viewer = new ProgressMonitorDialog(null, BuildUIResourceUtil.CompareWithWorkspaceOrStream);
                OperationRunner<object[], ChangeSetConfigInput> runner = new OperationRunner<object[], ChangeSetConfigInput>(viewer);
                runner.Run(WorkerRunCompareWithWorksapce, workPackage, WorkerCompletedCompareWithWorksapce);

            }
            finally
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Produces a comparison whose A side is the build's snapshot, typed as a baseline set, and
        /// whose B side is the chosen workspace or stream, typed as workspace. The build is re-read
        /// first so the current contributions id is used; null is returned when the re-read does
        /// not yield exactly one result or the build has no snapshot. Progress is 110 units: 10 +
        /// 50 + 50.
        /// </summary>
        private static ChangeSetConfigInput WorkerRunCompareWithWorksapce(object[] argument, IProgressMonitor monitor)
        {
            try
            {
                // The as casts yield null for entries of the wrong type; a null workspace details
                // entry skips the comparison and the worker returns null.
                BuildResultWrapper build = argument[0] as BuildResultWrapper;
                BasicWorkspaceDetails workspaceDetails = argument[1] as BasicWorkspaceDetails;

                monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResourceUtil.FetchingBuildData, 110);
                ITeamRepository teamRepository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(build.RepositoryURL);
                monitor.Worked(10);
                if (build != null)
                {
                    string[] buildResultIds = { build.ItemId };
                    List<BuildResultWrapper> buildResults = BuildClient.GetBuildResults(teamRepository, build.BuildDefinitonItemId, buildResultIds, null);
                    monitor.Worked(50);
                    if (buildResults == null || buildResults.Count != 1)
                    {
                        return null;
                    }

                    build = buildResults[0];
                }

                if (build != null && workspaceDetails != null)
                {
                    BuildSnapshotWrapper snapshotWrapper = BuildClient.DefaultInstance.GetBuildSnapshotWrapper(teamRepository, build.BuildResultContributionsItemId);
                    monitor.Worked(50);
                    if (snapshotWrapper == null)
                    {
                        return null;
                    }

                    string repoURL = build.RepositoryURL;
                    string contexID = snapshotWrapper.ItemId;
                    string contexIDType = "baselineset";
                    string workspaceNameA = ExtractSnapshotName(snapshotWrapper.Label);
                    string workspaceNameB = workspaceDetails.Name;
                    ParmsContext contextA = new ParmsContext { itemId = snapshotWrapper.ItemId, repositoryUrl = build.RepositoryURL, type = "baselineset" };
                    ParmsContext contextB = new ParmsContext { itemId = workspaceDetails.ItemId, repositoryUrl = workspaceDetails.repositoryUrl, type = "workspace" };
                    // The snapshot's owning workspace and the chosen workspace are passed as the
                    // two containers; if the user picked the very workspace the snapshot was taken
                    // from, the ids match and GetCEConfig also sets the shared context.
                    return GetCEConfig(repoURL, contexID, contexIDType, workspaceNameA, workspaceNameB, contextA, contextB,
                        snapshotWrapper.OwningWorkspaceItemId, workspaceDetails.ItemId);
                }
                return null;
            }
            finally
            {
                monitor.Done();
            }
        }


        /// <summary>
        /// Same outcome order as the other compare handlers: cancel, then exception, then a null
        /// result shown as an error dialog, and otherwise the change set explorer.
        /// </summary>
        private static void WorkerCompletedCompareWithWorksapce(object[] argument, ChangeSetConfigInput result,
            bool isCanceled, Exception exception)
        {
            try
            {
                if (isCanceled)
                {
                    return;
                }

                if (exception != null)
                {
                    ExceptionHandler.Handle(BuildUIResourceUtil.CompareWithWorkspaceOrStream, BuildUIResourceUtil.ErrorCompareBuilds, exception);
                    return;
                }

                if (result == null)
                {
                    MessageDetails messageDetails
                        = new MessageDetails(BuildUIResourceUtil.ErrorCompareBuilds);
                    MessageDialog.Error(null, BuildUIResourceUtil.CompareWithWorkspaceOrStream, messageDetails);
                    return;
                }

                ChangeSetView.ShowChangeSets(result);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle(BuildUIResourceUtil.CompareWithWorkspaceOrStream, BuildUIResourceUtil.ErrorCompareBuilds, e);
            }
        }

        /// <summary>
        /// Binds the command that compares two selected builds; its parameter is an array of build
        /// results, not a single wrapper.
        /// </summary>
        public static CommandBinding CreateCompareBuildResultCommandBinding()
        {
            return new CommandBinding(ScmBuildCommands.CompareBuilds, CmdExecuted_CompareBuilds,
                CmdCanExecute_CompareBuilds);
        }

        private static void CmdCanExecute_CompareBuilds(object sender, CanExecuteRoutedEventArgs e)
        {
            BuildResultWrapper[] results = e.Parameter as BuildResultWrapper[];
            // Enabled only for exactly two non-null, non-personal, completed builds; a selection
            // of one or three builds disables it. The executed handler repeats the same test
            // before starting the worker.
            if (results == null || results.Length != 2 || results[0] == null || results[1] == null
                || results[0].PersonalBuild || results[1].PersonalBuild || !BuildResultWrapper.IsCompleted(results[0])
                || !BuildResultWrapper.IsCompleted(results[1]))
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }

        private static void CmdExecuted_CompareBuilds(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                BuildResultWrapper[] buildPair = e.Parameter as BuildResultWrapper[];
                if (buildPair == null || buildPair.Length != 2 || buildPair[0] == null || buildPair[1] == null
                    || buildPair[0].PersonalBuild || buildPair[1].PersonalBuild || !BuildResultWrapper.IsCompleted(buildPair[0])
                    || !BuildResultWrapper.IsCompleted(buildPair[1]))
                {
                    return;
                }

                IProgressViewer viewer = new ProgressMonitorDialog(null, BuildUIResourceUtil.CompareBuilds);
                OperationRunner<BuildResultWrapper[], ChangeSetConfigInput> runner = new OperationRunner<BuildResultWrapper[], ChangeSetConfigInput>(viewer);
                runner.Run(WorkerRunCompareBuilds, buildPair, WorkerCompletedCompareBuilds);

            }
            finally
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Re-reads both builds in one request, loads each build's snapshot and builds a comparison
        /// with the first build as side A and the second as side B. Progress is 120 units, 10 and
        /// 50 for each build. Returns null when the re-read does not yield two results or either
        /// snapshot is missing.
        /// </summary>
        private static ChangeSetConfigInput WorkerRunCompareBuilds(BuildResultWrapper[] argument, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResourceUtil.FetchingBuildData, 120);
                ITeamRepository teamRepository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(argument[0].RepositoryURL);
                monitor.Worked(10);
                string[] buildResultIds = { argument[0].ItemId, argument[1].ItemId };
                // Both ids are looked up under the first build's definition id and in the first
                // build's repository; no progress units are reported for this request.
                List<BuildResultWrapper> buildResults = BuildClient.GetBuildResults(teamRepository, argument[0].BuildDefinitonItemId, buildResultIds, null);

                if (buildResults == null || buildResults.Count != 2)
                {
                    return null;
                }

                // The array entries are replaced in place with the freshly read wrappers, relying
                // on the results coming back in the order of the requested ids.
                argument[0] = buildResults[0];
                argument[1] = buildResults[1];

                BuildSnapshotWrapper snapWrapperA = BuildClient.DefaultInstance.GetBuildSnapshotWrapper(teamRepository, argument[0].BuildResultContributionsItemId);
                monitor.Worked(50);


                // The repository is resolved again from the second build's URL before its snapshot
                // is fetched, while the first snapshot came from the first build's repository.
                teamRepository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(argument[1].RepositoryURL);
                monitor.Worked(10);
                BuildSnapshotWrapper snapWrapperB = BuildClient.DefaultInstance.GetBuildSnapshotWrapper(teamRepository, argument[1].BuildResultContributionsItemId);
                monitor.Worked(50);


                // Both snapshots are fetched before either is checked, so a missing first snapshot
                // still costs the second lookup.
                if (snapWrapperA == null || snapWrapperB == null)
                {
                    return null;
                }

                // The context id is the first build's snapshot, and both sides are typed as
                // baseline sets.
                string repoURL = argument[0].RepositoryURL;
                string contexID = snapWrapperA.ItemId;
                string contexIDType = "baselineset";
                string workspaceNameA = ExtractSnapshotName(snapWrapperA.Label);
                string workspaceNameB = ExtractSnapshotName(snapWrapperB.Label);
                ParmsContext contextA = new ParmsContext { itemId = snapWrapperA.ItemId, repositoryUrl = argument[0].RepositoryURL, type = "baselineset" };
                ParmsContext contextB = new ParmsContext { itemId = snapWrapperB.ItemId, repositoryUrl = argument[1].RepositoryURL, type = "baselineset" };
                return GetCEConfig(repoURL, contexID, contexIDType, workspaceNameA, workspaceNameB, contextA, contextB,
                    snapWrapperA.OwningWorkspaceItemId, snapWrapperB.OwningWorkspaceItemId);
            }
            finally
            {
                monitor.Done();
            }
        }


        /// <summary>
        /// Shows the comparison in the change set explorer; a null result from the worker is shown
        /// as the compare-builds error, and exceptions from the worker or from opening the view go
        /// to ExceptionHandler.
        /// </summary>
        private static void WorkerCompletedCompareBuilds(BuildResultWrapper[] argument, ChangeSetConfigInput result, bool isCanceled, Exception exception)
        {
            try
            {
                if (isCanceled)
                {
                    return;
                }

                if (exception != null)
                {
                    ExceptionHandler.Handle(BuildUIResourceUtil.CompareBuilds, BuildUIResourceUtil.ErrorCompareBuilds, exception);
                    return;
                }

                if (result == null)
                {
                    MessageDetails messageDetails
                        = new MessageDetails(BuildUIResourceUtil.ErrorCompareBuilds);
                    MessageDialog.Error(null, BuildUIResourceUtil.CompareBuilds, messageDetails);
                    return;
                }

                ChangeSetView.ShowChangeSets(result);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle(BuildUIResourceUtil.CompareBuilds, BuildUIResourceUtil.ErrorCompareBuilds, e);
            }
        }

        /// <summary>
        /// Binds the request-build command, whose parameter is a build definition rather than a
        /// build result.
        /// </summary>
        public static CommandBinding CreateRequestBuildCommandBinding()
        {
            return new CommandBinding(ScmBuildCommands.RequestBuild, CmdExecuted_RequestBuilds,
                CmdCanExecute_RequestBuilds);
        }


        private static void CmdCanExecute_RequestBuilds(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled for any build definition wrapper; whether a request is allowed is decided
            // later by the server check in CheckBuildRequest.
            e.CanExecute = (e.Parameter is BuildDefinitionWrapper);
        }


        /// <summary>
        /// Runs in two phases: the modal RequestBuild dialog collects the personal-build flag and
        /// property changes, CheckBuildRequest asks the server whether a request is acceptable, and
        /// only after PostNewRequest has weighed that answer does NewBuildRun post the request.
        /// Progress is shown in the status bar rather than in a modal dialog.
        /// </summary>
        private static void CmdExecuted_RequestBuilds(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                BuildDefinitionWrapper buildDefinition = e.Parameter as BuildDefinitionWrapper;
                if (buildDefinition != null)
                {
                    RequestBuild requestBuildDialog = new RequestBuild(null, buildDefinition);
                    WPFUtil.ShowModalDialog(requestBuildDialog);
                    // DialogResult is a nullable bool; only an explicit true continues, while
                    // false or null ends the command with nothing sent.
                    if (requestBuildDialog.DialogResult != null && requestBuildDialog.DialogResult.Value)
                    {
                        // The status-bar viewer is bound to Dispatcher.CurrentDispatcher, the
                        // dispatcher of the thread executing this command handler.
                        IProgressViewer viewer = new VsStatusbarProgressViewer(System.Windows.Threading.Dispatcher.CurrentDispatcher, BuildUIResourceUtil.RequestBuildTitle);
                        OperationRunner<BuildReqDataWrapper, BuildRequestCheckingResultDTO> runner = new OperationRunner<BuildReqDataWrapper, BuildRequestCheckingResultDTO>(viewer);

                        // The wrapper carries the definition plus everything the dialog collected,
                        // and is passed unchanged through both phases.
                        BuildReqDataWrapper arg = new BuildReqDataWrapper(buildDefinition);
                        arg.PersonalBuild = requestBuildDialog.IsPersonalBuild();
                        arg.NewModifiedProperties = requestBuildDialog.GetNewModifiedProperties();
                        arg.RemovedProperties = requestBuildDialog.GetRemovedProperties();

                        runner.Run(CheckBuildRequest, arg, PostNewRequest);
                    }
                }
            }
            finally
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns the server's check result for the definition, or null if the repository cannot
        /// be resolved, in which case CheckCancel is still called before null is returned.
        /// CanRequestBuild treats a null result as permission to proceed.
        /// </summary>
        private static BuildRequestCheckingResultDTO CheckBuildRequest(BuildReqDataWrapper argument, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResourceUtil.RequestBuildTitle, 100);
                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(argument.RepoURL);
                monitor.Worked(50);
                if (repository != null)
                {
                    return BuildClient.DefaultInstance.BuildRequestCheck(repository, argument.Wrapper.ItemId);
                }
                ProgressMonitorUtil.CheckCancel(monitor);
            }
            finally
            {
                monitor.Done();
            }
            return null;
        }



        /// <summary>
        /// Second phase of a build request. Stops on cancellation, reports a failed check through
        /// ExceptionHandler, and otherwise starts NewBuildRun only when CanRequestBuild allows it;
        /// CanRequestBuild may itself show an error or a yes/no question before answering.
        /// </summary>
        private static void PostNewRequest(BuildReqDataWrapper argument, BuildRequestCheckingResultDTO response, bool iscanceled, Exception exception)
        {
            if (iscanceled)
            {
                return;
            }

            if (exception != null)
            {
                ExceptionHandler.Handle(BuildUIResourceUtil.RequestBuildTitle, BuildUIResourceUtil.ErrorRequestingBuild, exception);
                return;
            }

            if (CanRequestBuild(response, argument.DefintionID))
            {
                IProgressViewer viewer = new VsStatusbarProgressViewer(System.Windows.Threading.Dispatcher.CurrentDispatcher, BuildUIResourceUtil.RequestBuildTitle);
                OperationRunner<BuildReqDataWrapper, object> runner = new OperationRunner<BuildReqDataWrapper, object>(viewer);
                runner.Run(NewBuildRun, argument, NewBuildCompleted);
            }
        }

        /// <summary>
        /// Maps the check result to a decision: a null response or empty CheckingResult allows the
        /// request, ERROR shows the reason and refuses, WARNING asks the user, and any other value
        /// allows it. For example a WARNING listing BUILD_ALREADY_IN_PROGRESS goes ahead only if
        /// the user answers Yes.
        /// </summary>
        private static bool CanRequestBuild(BuildRequestCheckingResultDTO response, string defintionID)
        {
            if (response == null || string.IsNullOrEmpty(response.CheckingResult))
            {
                return true;
            }
            switch (response.CheckingResult)
            {
                case "ERROR":
                    HandleCheckingError(response, defintionID);
                    return false;
                case "WARNING":
                    return HandleCheckingWarning(response, defintionID);
            }
            return true;
        }


        /*
         * Displays error message to user.
         * The first error code sent by the server is assumed to explain the reason
         * the build cannot be requested.
         */
        private static void HandleCheckingError(BuildRequestCheckingResultDTO response, string defintionID)
        {
            // The generic request error stays when the code list is null or empty or when the
            // first code is not one of the two recognised ones; later codes are never read.
            string message = BuildUIResourceUtil.ErrorRequestingBuild;
            if (response.ErrorCodes != null && response.ErrorCodes.Length > 0)
            {
                string errorCode = response.ErrorCodes[0];

                switch (errorCode)
                {
                    case "NO_SUPPORT_ENGINES":
                        // Each specific message is formatted with the definition id as argument 0.
                        message = string.Format(BuildUIResourceUtil.NO_SUPPORTING_ENGINES, defintionID);
                        break;
                    case "NO_ENGINES_SUPPORT_REQUESTS":
                        message = string.Format(BuildUIResourceUtil.NO_ENGINES_SUPPORT_REQUESTS, defintionID);
                        break;
                }
            }
            MessageDetails messageDetails
                   = new MessageDetails(message); 
            MessageDialog.Error(null, BuildUIResourceUtil.RequestBuildTitle, messageDetails);


        }

        /*
         * Manage the check warnings that will be produced by the server.
         * The warnings are shown to the user, who is asked if the build should be requested.
         */
        private static bool HandleCheckingWarning(BuildRequestCheckingResultDTO response, string defintionID)
        {
            // Each recognised code adds one line formatted with the definition id; unrecognised
            // codes add nothing, so a warning with no codes, or only unknown ones, asks the
            // question with an empty message.
            StringBuilder output = new StringBuilder();
            if (response.ErrorCodes != null)
            {
                for (int i = 0; i < response.ErrorCodes.Length; i++)
                {
                    string errorCode = response.ErrorCodes[i];
                    switch (errorCode)
                    {
                        case "ENGINES_NOT_PROCESSING":
                            output.AppendLine(string.Format(BuildUIResourceUtil.ENGINES_NOT_PROCESSING, defintionID));
                            break;
                        case "BUILD_ALREADY_IN_PROGRESS":
                            output.AppendLine(string.Format(BuildUIResourceUtil.BUILD_ALREADY_IN_PROGRESS, defintionID));
                            break;
                        case "REQUEST_ALREADY_IN_QUEUE":
                            output.AppendLine(string.Format(BuildUIResourceUtil.REQUEST_ALREADY_IN_QUEUE, defintionID));
                            break;
                    }

                }
            }
            // No is the default answer, so the request is posted only on an explicit Yes.
            MessageBoxResult result = MessageDialog.YesNo(null, BuildUIResourceUtil.RequestBuildTitle, output.ToString(), MessageBoxResult.No);
            return result == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Posts the build request with the personal flag and the added, changed and removed
        /// properties, then waits; the result is always null, so NewBuildCompleted only looks at
        /// the cancel and exception flags. If the repository cannot be resolved nothing is posted,
        /// yet the wait still happens.
        /// </summary>
        private static object NewBuildRun(BuildReqDataWrapper argument, IProgressMonitor monitor)
        {
            // BeginWork and the repository lookup run before the try block, so the Done in the
            // finally covers only the post and the wait.
            monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResourceUtil.RequestBuildTitle, 100);
            ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(argument.RepoURL);
            monitor.Worked(50);
            try
            {
                if (repository != null)
                {
                    BuildClient.DefaultInstance.PostBuildRequest(repository, argument.DefintionID, argument.PersonalBuild, argument.NewModifiedProperties, argument.RemovedProperties);
                }
                ProgressMonitorUtil.CheckCancel(monitor);
                //We sleep to give the server time to create the request, so we can then retrieve the new data.
                System.Threading.Thread.Sleep(10000);
            }
            finally
            {
                monitor.Done();
            }
            return null;
        }

        /// <summary>
        /// A cancel shows nothing and an exception is reported as a request error; there is no
        /// null-result test because NewBuildRun always returns null.
        /// </summary>
        private static void NewBuildCompleted(BuildReqDataWrapper argument, object result, bool isCanceled, Exception exception)
        {
            if (isCanceled)
            {
                return;
            }

            if (exception != null)
            {
                ExceptionHandler.Handle(BuildUIResourceUtil.RequestBuildTitle, BuildUIResourceUtil.ErrorRequestingBuild, exception);
                return;
            }
            /*
             * Show the build results so the new request is displayed.
             */
            BuildUtil.ShowBuildResults(argument.Wrapper);
        }

        /// <summary>
        /// Packs two comparison sides into a ChangeSetConfigInput in compare mode, showing change
        /// sets, not incoming, with no preselected change sets or component. When both owning
        /// container ids are non-empty and equal, that id also becomes WorkspaceStreamContextID:
        /// two snapshots both owned by workspace id W give W, while owners W and S, or an empty
        /// owner, leave it unset. The container ids are always copied into the A and B fields,
        /// empty or not.
        /// </summary>
        private static ChangeSetConfigInput GetCEConfig(string repoURL, string contextID, string contextIdType, string workspaceNameA, string workspaceNameB,
            ParmsContext contextA, ParmsContext contextB, string owningRepoObjA, string owningRepoObjB)
        {
            ChangeSetConfigInput editorInput = new ChangeSetConfigInput
                                               {
                                                   ChangeSetIDs = null,
                                                   ComponentID = null,
                                                   IsInComing = false,
                                                   DisplayType = ChangeSetConfigInput.CHANGESET,
                                                   Mode = ChangeSetConfigInput.COMPAREMODE,
                                                   RepositoryURL = repoURL,
                                                   ContextID = contextID,
                                                   ContextIDType = contextIdType,
                                                   OnlyInGroupNameA = workspaceNameA,
                                                   OnlyInGroupNameB = workspaceNameB,
                                                   ContextA = contextA,
                                                   ContextB = contextB
                                               };
            if (!String.IsNullOrEmpty(owningRepoObjA) && !String.IsNullOrEmpty(owningRepoObjB) && owningRepoObjA.Equals(owningRepoObjB))
            {
                editorInput.WorkspaceStreamContextID = owningRepoObjA;
            }

            editorInput.ComponentContainerItemIdA = owningRepoObjA;
            editorInput.ComponentContainerItemIdB = owningRepoObjB;
            return editorInput;
        }

        /*
         * Fetches the ChangeSetExplorerview.
         * The view is opened if it's currently closed. Otherwise the already opened view will be returned.
         */
        private static ChangeSetExplorerView ChangeSetView
        {
            // Looked up through the shell's global service provider on every access; returns null
            // when the source control provider service is unavailable, and otherwise whatever that
            // service's GetChangeSetExplorerView returns.
            get
            {
                SccProviderService sccProviderService
                    = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SccProviderService)) as SccProviderService;
                return (sccProviderService != null ? sccProviderService.GetChangeSetExplorerView() : null);
            }
        }

        /// <summary>
        /// Strips the leading "snapshot" prefix plus one following character from a label. For
        /// example "snapshot nightly" gives "nightly": the prefix starts at index 0, so index is 0
        /// + 9. A label of exactly "snapshot" or "snapshot" plus one character, a label not
        /// starting with the prefix, and a null or empty label all yield an empty string.
        /// </summary>
        private static string ExtractSnapshotName(string label)
        {
            string name = string.Empty;
            if (!string.IsNullOrEmpty(label) && label.StartsWith("snapshot"))
            {
                int index = label.IndexOf("snapshot") + 9;
                if (index < label.Length)
                {
                    name = label.Substring(index);
                }
            }
            return name;
        }

        /// <summary>
        /// Binds the abandon command, which applies only to builds in progress.
        /// </summary>
        public static CommandBinding CreateAbandonBuildCommandBinding()
        {
            return new CommandBinding(ScmBuildCommands.AbandonBuild,
                CmdExecuted_AbandonBuild, CmdCanExecute_AbandonBuildBuild);
        }

        private static void CmdCanExecute_AbandonBuildBuild(object sender, CanExecuteRoutedEventArgs e)
        {
            BuildResultWrapper build = e.Parameter as BuildResultWrapper;
            // Only an in-progress build can be abandoned; pending builds are served by the cancel
            // command.
            e.CanExecute = (build != null && BuildResultWrapper.InProgress(build));
        }


        private static void CmdExecuted_AbandonBuild(object sender, ExecutedRoutedEventArgs e)
        {
            BuildResultWrapper build = e.Parameter as BuildResultWrapper;
            if (build != null && BuildResultWrapper.InProgress(build))
            {
                // The confirmation text is two resource messages separated by a blank line, and
                // the Yes/No dialog defaults to No.
                string msg = string.Format("{0} \n\n {1}", BuildUIResourceUtil.AbandonBuildMsg1, BuildUIResourceUtil.AbandonBuildMsg2);
                MessageBoxResult result = MessageDialog.YesNo(null, BuildUIResourceUtil.ConfirmActionTitle, msg, MessageBoxResult.No);
                if (result == MessageBoxResult.Yes)
                {
                    IProgressViewer viewer = new VsStatusbarProgressViewer(System.Windows.Threading.Dispatcher.CurrentDispatcher, BuildUIResourceUtil.AbandonBuildMsg);
                    OperationRunner<BuildResultWrapper, object> runner
                        = new OperationRunner<BuildResultWrapper, object>(viewer);
                    runner.Run(WorkerRunAbandonBuild, build, WorkerCompletedAbandonBuild);
                }
            }
        }


        /// <summary>
        /// Resolves the repository and asks the server to abandon the build by its item id; the
        /// result is always null, so completion only inspects the cancel and exception flags.
        /// </summary>
        private static object WorkerRunAbandonBuild(BuildResultWrapper argument, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResourceUtil.AbandonBuildMsg, 100);
                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(argument.RepositoryURL);
                monitor.Worked(50);
                BuildClient.DefaultInstance.AbandonBuild(repository, argument.ItemId);
                return null;
            }
            finally
            {
                monitor.Done();
            }
        }


        /// <summary>
        /// On success raises a result update for the original wrapper with false as the second
        /// argument through BuildsEventMediator; the delete handler is the only one in this class
        /// that passes true.
        /// </summary>
        private static void WorkerCompletedAbandonBuild(BuildResultWrapper argument, object result, bool isCanceled, Exception exception)
        {
            if (isCanceled)
            {
                return;
            }

            if (exception != null)
            {
                ExceptionHandler.Handle(BuildUIResourceUtil.AbandonBuild, BuildUIResourceUtil.ErrorAbandonBuild, exception);
                return;
            }
            BuildsEventMediator.DefaultInstance.RaiseResultUpdateEvent(null, new BuildResultUpdateEventArgument(argument, false));
        }


        public static CommandBinding CreateCancelBuildCommandBinding()
        {
            return new CommandBinding(ScmBuildCommands.CancelBuild,
                CmdExecuted_CancelBuild, CmdCanExecute_CancelBuild);
        }

        private static void CmdCanExecute_CancelBuild(object sender, CanExecuteRoutedEventArgs e)
        {
            BuildResultWrapper build = e.Parameter as BuildResultWrapper;
            // Cancellation applies to pending builds, the counterpart of abandon for in-progress
            // ones.
            e.CanExecute = (build != null && BuildResultWrapper.IsPending(build));
        }


        private static void CmdExecuted_CancelBuild(object sender, ExecutedRoutedEventArgs e)
        {
            BuildResultWrapper build = e.Parameter as BuildResultWrapper;
            if (build != null && BuildResultWrapper.IsPending(build))
            {
                MessageBoxResult result = MessageDialog.YesNo(null, BuildUIResourceUtil.ConfirmActionTitle,
                    BuildUIResourceUtil.CancelBuildConfirm, MessageBoxResult.No);
                if (result == MessageBoxResult.Yes)
                {
                    IProgressViewer viewer = new VsStatusbarProgressViewer(System.Windows.Threading.Dispatcher.CurrentDispatcher, BuildUIResourceUtil.CancelBuildMsg);
                    OperationRunner<BuildResultWrapper, object> runner = new OperationRunner<BuildResultWrapper, object>(viewer);
                    runner.Run(WorkerRunCancelBuild, build, WorkerCompletedCancelBuild);
                }
            }
        }


        /// <summary>
        /// Resolves the repository and asks the server to cancel the pending build by item id;
        /// returns null on success.
        /// </summary>
        private static object WorkerRunCancelBuild(BuildResultWrapper argument, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResourceUtil.CancelBuildMsg, 100);
                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(argument.RepositoryURL);
                monitor.Worked(50);
                BuildClient.DefaultInstance.CancelBuild(repository, argument.ItemId);
                return null;
            }
            finally
            {
                monitor.Done();
            }
        }


        /// <summary>
        /// Same flow as WorkerCompletedAbandonBuild, differing only in the title and message used
        /// for errors.
        /// </summary>
        private static void WorkerCompletedCancelBuild(BuildResultWrapper argument, object result, bool isCanceled, Exception exception)
        {
            if (isCanceled)
            {
                return;
            }

            if (exception != null)
            {
                ExceptionHandler.Handle(BuildUIResourceUtil.CancelBuild_Menu, BuildUIResourceUtil.ErrorCancelBuild, exception);
                return;
            }
            BuildsEventMediator.DefaultInstance.RaiseResultUpdateEvent(null, new BuildResultUpdateEventArgument(argument, false));
        }


        /// <summary>
        /// Binds the command that compares a build's snapshot with the latest state of the stream
        /// it belongs to.
        /// </summary>
        public static CommandBinding CreateCompareWithLatestInStreamCommandBinding()
        {
            return new CommandBinding(ScmBuildCommands.CompareWithLatestInStream, CmdExecuted_CompareWithLatestInStream,
                CmdCanExecute_CompareWithLatestInStream);
        }


        private static void CmdCanExecute_CompareWithLatestInStream(object sender, CanExecuteRoutedEventArgs e)
        {
            BuildResultWrapper build = e.Parameter as BuildResultWrapper;
            if (build == null || build.PersonalBuild || !BuildResultWrapper.IsCompleted(build))
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }


        private static void CmdExecuted_CompareWithLatestInStream(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                BuildResultWrapper build = e.Parameter as BuildResultWrapper;
                if (build == null || build.PersonalBuild || !BuildResultWrapper.IsCompleted(build)) { return; }

                // The progress dialog reuses the new-stream title; the worker returns a comparison
                // input, or null when no stream could be determined.
                IProgressViewer viewer = new ProgressMonitorDialog(null, BuildUIResourceUtil.NewStreamFromBuild);
                OperationRunner<BuildResultWrapper, ChangeSetConfigInput> runner = new OperationRunner<BuildResultWrapper, ChangeSetConfigInput>(viewer);
                runner.Run(WorkerRunBuildStream, build, WorkerCompletedCompareWithStream);
            }
            finally
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Finds the stream to compare with and builds a comparison whose A side is that stream,
        /// typed as workspace, and whose B side is the build's snapshot, typed as a baseline set.
        /// If the snapshot's owning workspace is itself a stream, that stream is used; otherwise
        /// the owner's current flow target is read. Returns null when the build, its snapshot, the
        /// owner's details or flow entries, or the flow target cannot be found.
        /// </summary>
        private static ChangeSetConfigInput WorkerRunBuildStream(BuildResultWrapper resultWrapper, IProgressMonitor monitor)
        {
            try
            {
                if (resultWrapper != null)
                {
                    // Progress is 160 units: 10, 50 and 50 here, 22 for the owner's details and 20
                    // for each current-flow target that is looked up.
                    monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResourceUtil.FetchingBuildData, 160);
                    ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(resultWrapper.RepositoryURL);
                    monitor.Worked(10);
                    string[] buildResultIds = { resultWrapper.ItemId };
                    List<BuildResultWrapper> buildResults = BuildClient.GetBuildResults(repo, resultWrapper.BuildDefinitonItemId, buildResultIds, null);
                    monitor.Worked(50);

                    if (buildResults == null || buildResults.Count != 1)
                    {
                        return null;
                    }

                    resultWrapper = buildResults[0];

                    BuildSnapshotWrapper snapshotWrapper = BuildClient.DefaultInstance.GetBuildSnapshotWrapper(repo, resultWrapper.BuildResultContributionsItemId);
                    monitor.Worked(50);
                    // Same requirement as in WorkerRunGetBuildSnapshot: the owning workspace id is
                    // what the stream is found from.
                    if (snapshotWrapper == null || snapshotWrapper.ItemId == null || snapshotWrapper.OwningWorkspaceItemId == null)
                    {
                        return null;
                    }
                    /*
                     * With this flag on, we will have as part of the container details an array of streams or workspaces that
                     * reference this workspace or stream
                     */
                    WorkspaceDetailsDTO workspaceDetails = FilesystemClient.DefaultInstance.GetWorkspaceDetails(resultWrapper.RepositoryURL,
                        snapshotWrapper.OwningWorkspaceItemId, false, true,
                        new SubProgressMonitor(monitor, 22));
                    // An owner with no flow entries yields null even when it is a stream itself,
                    // because this test comes before the stream check.
                    if (workspaceDetails == null || workspaceDetails.FlowEntries == null || workspaceDetails.FlowEntries.Length == 0)
                    {
                        return null;
                    }
                    string streamId = null;
                    string streamName = null;
                    // Example: a snapshot owned by stream S is compared with S; a snapshot owned
                    // by a build workspace W whose current flow targets stream T is compared with
                    // T.
                    if (workspaceDetails.Stream)
                    {
                        streamId = workspaceDetails.ItemId;
                        streamName = workspaceDetails.Name;
                    }
                    else
                    {
                        // Every entry is visited; if several are flagged CurrentFlow the last one
                        // wins, and a target whose details cannot be read ends the whole operation
                        // with null.
                        foreach (WorkspaceFlowEntryDTO flowEntry in workspaceDetails.FlowEntries)
                        {
                            if (flowEntry.CurrentFlow)
                            {
                                streamId = flowEntry.WorkspaceItemId;
                                // The empty name is a placeholder replaced by the target's name
                                // once its details are read.
                                streamName = "";
                                WorkspaceDetailsDTO streamDetails = FilesystemClient.DefaultInstance.GetWorkspaceDetails(repo, streamId, false, false,
                                    new SubProgressMonitor(monitor, 20));
                                if (streamDetails != null)
                                {
                                    streamName = streamDetails.Name;
                                }
                                else
                                {
                                    return null;
                                }
                            }
                        }
                    }
                    // Reached with a null id when the owner is not a stream and no flow entry is
                    // marked current.
                    if (streamId == null || streamName == null)
                    {
                        return null;
                    }
                    string repoURL = resultWrapper.RepositoryURL;
                    string contexID = streamId;
                    string contextIDType = "workspace";
                    string streamNameValue = streamName;
                    string workspaceNameValue = ExtractSnapshotName(snapshotWrapper.Label);
                    ParmsContext contextA = new ParmsContext { itemId = streamId, repositoryUrl = resultWrapper.RepositoryURL, type = "workspace" };
                    ParmsContext contextB = new ParmsContext { itemId = snapshotWrapper.ItemId, repositoryUrl = resultWrapper.RepositoryURL, type = "baselineset" };
                    // In the stream case streamId equals the owning workspace id, so GetCEConfig
                    // also sets the shared context; in the flow-target case the two ids differ and
                    // it stays unset.
                    return GetCEConfig(repoURL, contexID, contextIDType, streamNameValue, workspaceNameValue, contextA, contextB,
                        streamId, snapshotWrapper.OwningWorkspaceItemId);
                }
                return null;
            }
            finally
            {
                monitor.Done();
            }
        }


        /// <summary>
        /// A null result is shown as a warning about the missing workspace rather than as an error,
        /// unlike the other compare commands.
        /// </summary>
        private static void WorkerCompletedCompareWithStream(BuildResultWrapper argument, ChangeSetConfigInput result,
                bool isCanceled, Exception exception)
        {
            try
            {
                if (isCanceled)
                {
                    return;
                }

                if (exception != null)
                {
                    ExceptionHandler.Handle(BuildUIResourceUtil.CompareWithLatestInStream, BuildUIResourceUtil.ErrorCompareBuilds, exception);
                    return;
                }

                if (result == null)
                {
                    MessageDialog.Warn(null, BuildUIResourceUtil.CompareWithLatestInStream,
                        BuildUIResourceUtil.CannotCompareBuildsNoWorkspace);
                    return;
                }

                ChangeSetView.ShowChangeSets(result);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle(BuildUIResourceUtil.CompareWithLatestInStream, BuildUIResourceUtil.ErrorCompareBuilds, e);
            }
        }

        /// <summary>
        /// Binds the delete command for build results.
        /// </summary>
        public static CommandBinding CreateDeleteBuildResultCommandBinding()
        {
            return new CommandBinding(ScmBuildCommands.DeleteBuildResult, CmdExecuted_DeleteBuild,
                CmdCanExecute_DeleteBuild);
        }


        private static void CmdCanExecute_DeleteBuild(object sender, CanExecuteRoutedEventArgs e)
        {
            // Any build result that is neither pending nor in progress can be deleted, personal or
            // not; this test does not call IsCompleted.
            e.CanExecute = ((e.Parameter is BuildResultWrapper) && !BuildResultWrapper.IsPending((BuildResultWrapper) e.Parameter)
                            && !BuildResultWrapper.InProgress((BuildResultWrapper) e.Parameter));
        }


        private static void CmdExecuted_DeleteBuild(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                BuildResultWrapper build = e.Parameter as BuildResultWrapper;
                // The guard mirrors CanExecute, and the deletion then needs a confirmation whose
                // default answer is No.
                if (build != null && !BuildResultWrapper.IsPending((BuildResultWrapper) e.Parameter)
                    && !BuildResultWrapper.InProgress((BuildResultWrapper) e.Parameter))
                {
                    MessageBoxResult result = MessageDialog.YesNo(null, BuildUIResourceUtil.ConfirmActionTitle,
                        BuildUIResourceUtil.ConfirmDeleteBuildResult, MessageBoxResult.No);
                    if (result == MessageBoxResult.Yes)
                    {
                        IProgressViewer viewer = new VsStatusbarProgressViewer(System.Windows.Threading.Dispatcher.CurrentDispatcher,
                            BuildUIResourceUtil.DeletingBuildResultMsg);
                        OperationRunner<BuildResultWrapper, object> runner = new OperationRunner<BuildResultWrapper, object>(viewer);
                        runner.Run(WorkerRunDeleteBuild, build, WorkerCompletedDeleteBuild);
                    }
                }
            }
            finally
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Deletes the result on the server by item id; returns null on success.
        /// </summary>
        private static object WorkerRunDeleteBuild(BuildResultWrapper argument, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResourceUtil.DeletingBuildResultMsg, 100);
                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(argument.RepositoryURL);
                monitor.Worked(50);
                BuildClient.DefaultInstance.DeleteBuildResult(repository, argument.ItemId);
                return null;
            }
            finally
            {
                monitor.Done();
            }
        }


        /// <summary>
        /// Success raises a result update with true as the second argument, unlike the abandon,
        /// cancel and tag handlers, which pass false.
        /// </summary>
        private static void WorkerCompletedDeleteBuild(BuildResultWrapper argument, object result, bool isCanceled, Exception exception)
        {
            if (isCanceled)
            {
                return;
            }

            if (exception != null)
            {
                ExceptionHandler.Handle(BuildUIResourceUtil.DeleteBuildResultTitle,
                    BuildUIResourceUtil.ErrorDeletingBuildResult, exception);
                return;
            }
            BuildsEventMediator.DefaultInstance.RaiseResultUpdateEvent(null, new BuildResultUpdateEventArgument(argument, true));
        }

        /// <summary>
        /// Binds the tag command for completed, non-personal build results.
        /// </summary>
        public static CommandBinding CreateTagBuildResultCommandBinding()
        {
            return new CommandBinding(ScmBuildCommands.TagBuildResult, CmdExecuted_TagBuildResult,
                CmdCanExecute_TagBuildResult);
        }


        private static void CmdCanExecute_TagBuildResult(object sender, CanExecuteRoutedEventArgs e)
        {
            BuildResultWrapper build = e.Parameter as BuildResultWrapper;
            e.CanExecute = (build != null && BuildResultWrapper.IsCompleted(build) && !build.PersonalBuild);
        }


        /// <summary>
        /// Shows the tag dialog seeded with the build's current tags and starts tagging only when
        /// the user supplied a tag; the request goes through the status bar viewer.
        /// </summary>
        private static void CmdExecuted_TagBuildResult(object sender, ExecutedRoutedEventArgs e)
        {
            BuildResultWrapper build = e.Parameter as BuildResultWrapper;
            string oldTag = build.Tags;
            SelectBuildTag tagDialog = new SelectBuildTag(null, build.Tags);
            WPFUtil.ShowModalDialog(tagDialog);
            if (tagDialog.DialogResult != null && !tagDialog.DialogResult.Value || string.IsNullOrEmpty(tagDialog.GetTag()))
            {
                return;
            }
            // Re-entering the tag that is already set sends no request; the comparison is exact
            // and case sensitive, so changing only the letter case does send one.
            if (oldTag != null && tagDialog.GetTag() != null && oldTag.Equals(tagDialog.GetTag()))
            {
                return;

            }
            IProgressViewer viewer = new VsStatusbarProgressViewer(System.Windows.Threading.Dispatcher.CurrentDispatcher, BuildUIResourceUtil.TagBuildResultMsg);
            OperationRunner<TaggingBuildDataWrapper, bool> runner
                = new OperationRunner<TaggingBuildDataWrapper, bool>(viewer);
            // The tag and the original wrapper travel together; the worker swaps in a freshly read
            // wrapper before tagging.
            TaggingBuildDataWrapper arg = new TaggingBuildDataWrapper
                                          {
                                              Tag = tagDialog.GetTag(),
                                              Wrapper = build
                                          };

            runner.Run(WorkerRunTagBuildResult, arg, WorkerCompletedTagBuildResult);
        }


        /// <summary>
        /// Re-reads the build with a reduced profile and tags it by item id only when exactly one
        /// result comes back, returning true; otherwise returns false without tagging, which the
        /// completion handler reports as an error.
        /// </summary>
        private static bool WorkerRunTagBuildResult(TaggingBuildDataWrapper argument, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResourceUtil.TaggingBuild, 100);
                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(argument.Wrapper.RepositoryURL);
                monitor.Worked(50);
                List<BuildResultWrapper> wrappers = BuildClient.DefaultInstance.GetBuildResultsWithReducedProfile(repository,
                    argument.Wrapper.BuildDefinitonItemId, new[] {argument.Wrapper.ItemId});
                if (wrappers != null && wrappers.Count == 1)
                {
                    // The refreshed wrapper is stored on the argument object, whose Wrapper the
                    // completion handler uses for its update event.
                    argument.Wrapper = wrappers[0];
                    string tag = argument.Tag;
                    BuildClient.DefaultInstance.TagBuildResult(repository, argument.Wrapper.ItemId, tag);
                    return true;
                }
                return false;
            }
            finally
            {
                monitor.Done();
            }
        }


        /// <summary>
        /// A false result means the re-read did not return exactly one build and is shown as an
        /// error; success raises a result update for argument.Wrapper with false as the second
        /// argument.
        /// </summary>
        private static void WorkerCompletedTagBuildResult(TaggingBuildDataWrapper argument, bool result, bool isCanceled, Exception exception)
        {
            if (isCanceled)
            {
                return;
            }

            if (exception != null)
            {
                ExceptionHandler.Handle(BuildUIResourceUtil.TagBuildResultMsg, BuildUIResourceUtil.ErrorTaggingBuildResult, exception);
                return;
            }
            if (!result)
            {
                MessageDetails messageDetails
                    = new MessageDetails(BuildUIResourceUtil.ErrorTaggingBuildResult);
                MessageDialog.Error(BuildUIResourceUtil.TagBuildResultMsg, messageDetails);
                return;

            }
            BuildsEventMediator.DefaultInstance.RaiseResultUpdateEvent(null, new BuildResultUpdateEventArgument(argument.Wrapper, false));
        }

        /// <summary>
        /// Binds the command that opens the repository workspace recorded for a build.
        /// </summary>
        public static CommandBinding CreateOpenRepoWorkspaceCommandBinding()
        {
            return new CommandBinding(ScmBuildCommands.OpenRepoWorkspace, CmdExecuted_OpenRepoWorkspace,
                CmdCanExecute_OpenRepoWorkspace);
        }


        private static void CmdCanExecute_OpenRepoWorkspace(object sender, CanExecuteRoutedEventArgs e)
        {
            BuildResultWrapper build = e.Parameter as BuildResultWrapper;
            // Enabled for any build result, including personal and unfinished builds; whether a
            // workspace exists is only found out by the worker.
            e.CanExecute = (build != null);
        }


        private static void CmdExecuted_OpenRepoWorkspace(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                BuildResultWrapper build = e.Parameter as BuildResultWrapper;
                if (build == null) { return; }

                IProgressViewer viewer = new ProgressMonitorDialog(null, BuildUIResourceUtil.OpenRepoWorkspace);
                OperationRunner<BuildResultWrapper, WorkspaceWrapper> runner
                    = new OperationRunner<BuildResultWrapper, WorkspaceWrapper>(viewer);
                runner.Run(WorkerGetRepoWorksapce, build, WorkerCompletedOpenRepoWorkspaceWorksapce);
            }
            finally
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Re-reads the build, asks the build client for the workspace id tied to its
        /// contributions, loads that workspace and wraps it with the repository URI, its name, the
        /// workspace object, the full lookup result and its stream flag. Returns null when the
        /// build cannot be read or the workspace lookup returns null, which the completion handler
        /// reports as no workspace attached.
        /// </summary>
        private static WorkspaceWrapper WorkerGetRepoWorksapce(BuildResultWrapper resultWrapper, IProgressMonitor monitor)
        {
            try
            {
                // Progress: 10 units for the repository, 50 for the build result, a 25-unit
                // sub-monitor for the workspace read and a further 25 afterwards.
                monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResourceUtil.FetchingBuildData, 100);
                ITeamRepository teamRepository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(resultWrapper.RepositoryURL);
                monitor.Worked(10);

                string[] buildResultIds = { resultWrapper.ItemId };
                List<BuildResultWrapper> buildResults = BuildClient.GetBuildResults(teamRepository, resultWrapper.BuildDefinitonItemId, buildResultIds, null);
                monitor.Worked(50);
                if (buildResults == null || buildResults.Count != 1)
                {
                    return null;
                }

                resultWrapper = buildResults[0];
                if (resultWrapper != null)
                {
                    // The workspace id comes from the build's contributions id, not from a
                    // snapshot as in the compare and create commands.
                    string wsId = BuildClient.DefaultInstance.GetBuildWorkspace(teamRepository, resultWrapper.BuildResultContributionsItemId);
                    var workspace = ScmClient.DefaultInstance.GetWorkspace(teamRepository, wsId, new SubProgressMonitor(monitor, 25));
                    monitor.Worked(25);

                    // The repository URI comes from the resolved repository's connection info
                    // rather than from the build's URL string.
                    return (workspace != null ? new WorkspaceWrapper(teamRepository.ConnectionInfo.RepositoryURI, wsId, workspace.Workspace.Name, workspace.Workspace, workspace, workspace.Workspace.Stream) : null);
                }
                return null;
            }
            finally
            {
                monitor.Done();
            }
        }


        /// <summary>
        /// Opens the workspace by invoking OpenWorkspaceCommandHandler directly rather than through
        /// a routed command; a null wrapper is reported as information, not as an error.
        /// </summary>
        private static void WorkerCompletedOpenRepoWorkspaceWorksapce(BuildResultWrapper argument, WorkspaceWrapper workspaceWrapper,
            bool isCanceled, Exception exception)
        {
            try
            {
                if (isCanceled)
                {
                    return;
                }

                if (exception != null)
                {
                    ExceptionHandler.Handle(BuildUIResourceUtil.OpenRepoWorkspace, BuildUIResourceUtil.ErrorOpeningWorkspace, exception);
                    return;
                }

                if (workspaceWrapper == null)
                {
                    MessageDialog.Info(null, BuildUIResourceUtil.OpenRepoWorkspace,
                        BuildUIResourceUtil.NoWorksapceAttached);
                    return;
                }

                new OpenWorkspaceCommandHandler(workspaceWrapper, null).ExecuteCommandExplicitly(workspaceWrapper);
            }
            catch (Exception exception2)
            {
                ExceptionHandler.Handle(BuildUIResourceUtil.OpenRepoWorkspace, BuildUIResourceUtil.ErrorOpeningWorkspace, exception2);
            }
        }

        /// <summary>
        /// Binds the command that opens a build's snapshot in the web UI.
        /// </summary>
        public static CommandBinding CreateOpenBuildSnapshotCommandBinding()
        {
            return new CommandBinding(ScmBuildCommands.OpenBuildSnapshot, CmdExecuted_OpenBuildSnapshot,
                CmdCanExecute_OpenBuildSnapshot);
        }


        private static void CmdCanExecute_OpenBuildSnapshot(object sender, CanExecuteRoutedEventArgs e)
        {
            BuildResultWrapper build = e.Parameter as BuildResultWrapper;
            // Personal builds are excluded, but unlike the compare commands the build need not be
            // completed.
            e.CanExecute = (build != null && !build.PersonalBuild);
        }


        private static void CmdExecuted_OpenBuildSnapshot(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                BuildResultWrapper build = e.Parameter as BuildResultWrapper;
                if (build == null || build.PersonalBuild) { return; }

                IProgressViewer viewer = new ProgressMonitorDialog(null, BuildUIResourceUtil.OpenBuildSnapshot);
                OperationRunner<BuildResultWrapper, string> runner = new OperationRunner<BuildResultWrapper, string>(viewer);
                runner.Run(WorkerGetBuildSnapshot, build, WorkerCompletedOpenBuildSnapshot);
            }
            finally
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Re-reads the build, loads its snapshot and the project area that owns the build, and
        /// formats the snapshot's web address. Returns null when the build cannot be read or has no
        /// snapshot, which the completion handler reports as no snapshot attached. Of the 100
        /// progress units, 10, 50, 20 and a 10-unit sub-monitor are used.
        /// </summary>
        private static string WorkerGetBuildSnapshot(BuildResultWrapper resultWrapper, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResourceUtil.FetchingBuildData, 100);
                ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(resultWrapper.RepositoryURL);
                monitor.Worked(10);

                string[] buildResultIds = { resultWrapper.ItemId };
                List<BuildResultWrapper> buildResults = BuildClient.GetBuildResults(repo, resultWrapper.BuildDefinitonItemId, buildResultIds, null);
                monitor.Worked(50);
                if (buildResults == null || buildResults.Count != 1)
                {
                    return null;
                }

                resultWrapper = buildResults[0];
                if (resultWrapper != null)
                {
                    BuildSnapshotWrapper snapshotWrapper
                        = BuildClient.DefaultInstance.GetBuildSnapshotWrapper(repo, resultWrapper.BuildResultContributionsItemId);
                    monitor.Worked(20);

                    if (snapshotWrapper != null)
                    {
                        ProjectAreaWorkingCopy projArea = ProcessClient.DefaultInstance.GetProjectAreaByUUID(repo, resultWrapper.OwningProjectAreaUUID, new SubProgressMonitor(monitor, 10));
                        // The address is formatted from BUILD_SNAPSHOT_WEB_URI with the repository
                        // URL (without its trailing slash), the project area name (escaped) and the
                        // snapshot item id as arguments 0, 1 and 2.
                        return string.Format(BuildUIConstants.BUILD_SNAPSHOT_WEB_URI, resultWrapper.RepositoryURL.TrimEnd('/'), Uri.EscapeDataString(projArea.DTO.Name), snapshotWrapper.ItemId);
                    }
                }
                return null;
            }
            finally
            {
                monitor.Done();
            }
        }


        /// <summary>
        /// A null or empty address gives a warning; any other string is passed to
        /// OpenBuildSnapshotWebUI, and exceptions from the worker or from opening go to
        /// ExceptionHandler.
        /// </summary>
        private static void WorkerCompletedOpenBuildSnapshot(BuildResultWrapper argument, string result,
            bool isCanceled, Exception exception)
        {
            try
            {
                if (isCanceled)
                {
                    return;
                }

                if (exception != null)
                {
                    ExceptionHandler.Handle(BuildUIResourceUtil.OpenBuildSnapshot, BuildUIResourceUtil.ErrorOpeningSnapshot, exception);
                    return;
                }

                if (string.IsNullOrEmpty(result))
                {
                    MessageDialog.Warn(null, BuildUIResourceUtil.OpenBuildSnapshot, BuildUIResourceUtil.NoSnapshotAttached);
                    return;
                }

                OpenBuildSnapshotWebUI(result);
            }
            catch (Exception exception2)
            {
                ExceptionHandler.Handle(BuildUIResourceUtil.OpenBuildSnapshot, BuildUIResourceUtil.ErrorOpeningSnapshot, exception2);
            }
        }


        /// <summary>
        /// Hands the address to OpenWebURL of the current web client UI provider.
        /// </summary>
        private static void OpenBuildSnapshotWebUI(string snapshotURI)
        {
            WebUIEnvironment.CurrentWebClientUIProvider.OpenWebURL(snapshotURI);
        }
    }
}
