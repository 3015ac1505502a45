/*
 * Show asks for an owning process area and then a name through two modal dialogs, and returns
 * quietly if either is cancelled or left empty. It then runs CreateStream through an
 * OperationRunner behind a progress dialog. CreateStream fetches the seed's component ids, creates
 * the stream under the team area or project area, and, when baseline ids were given, adds those
 * baselines to the new stream. On success the callback stores NewStream and raises the
 * stream-created event; errors go to ExceptionHandler. Each constructor fills either seed or
 * baselineItemIds, and CreateStream reads whichever one is not null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.dialogs.processareapicker;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.wizards.newstream
{
    /// <summary>
    /// Creates a stream: the user picks the project or team area that owns it and names it.
    /// It starts with the components of a seed workspace or stream, or with the baselines of a
    /// snapshot.
    /// </summary>
    public class NewStreamWizardController
    {
        /// <summary>
        /// The window that all of this class's dialogs and the progress dialog open over.
        /// </summary>
        private readonly DependencyObject parent;
        /// <summary>
        /// Null when the wizard starts from baselines; CreateStream then passes no component ids.
        /// </summary>
        private readonly com.ibm.team.scm.Workspace seed;
        /// <summary>
        /// Null when the wizard starts from a seed; CreateStream then skips adding baselines.
        /// </summary>
        private readonly List<string> baselineItemIds;

        /// <summary>
        /// A stream holding the components of the seed, a workspace or (seedIsStream) a stream.
        /// </summary>
        public NewStreamWizardController(DependencyObject parent, com.ibm.team.scm.Workspace seed, bool seedIsStream)
        {
            this.parent = parent;
            this.seed = seed;
            SeedIsStream = seedIsStream;
        }

        /// <summary>
        /// A stream holding the components at the baselines (of a snapshot).
        /// </summary>
        public NewStreamWizardController(DependencyObject parent, List<string> baselineItemIds)
        {
            this.parent = parent;
            this.baselineItemIds = baselineItemIds;
        }

        public bool SeedIsStream { get; private set; }

        /// <summary>The stream created, once Show has created it.</summary>
        public StreamWorkingCopy NewStream { get; private set; }

        public void Show()
        {
            ProcessAreaPickerDialog picker = new ProcessAreaPickerDialog(parent, true);
            // A dialog result of null or false counts as cancelled, as does confirming with
            // neither a project nor a team area chosen; in all these cases no stream is made.
            if (WPFUtil.ShowModalDialog(picker) != true || (picker.SelectedProjectArea == null && picker.SelectedTeamArea == null))
            {
                return;
            }
            // The proposed name is the seed's name, or empty when the stream starts from
            // baselines.
            InputDialog nameDialog = new InputDialog(parent, SCMUILibraryResources.CREATE_NEW_STREAM_TITLE, SCMUILibraryResources.ENTER_STREAM_NAME, seed == null ? String.Empty : seed.Name);
            if (WPFUtil.ShowModalDialog(nameDialog) != true || String.IsNullOrEmpty(nameDialog.Result))
            {
                return;
            }
            TeamAreaWorkingCopy teamArea = picker.SelectedTeamArea;
            // Taking a team area's parent means projectArea is never null past this point, so
            // CreateStream can always get the repository from it.
            ProjectAreaWorkingCopy projectArea = teamArea != null ? teamArea.Parent : picker.SelectedProjectArea;
            string name = nameDialog.Result;
            OperationRunner<object, StreamWorkingCopy> runner = new OperationRunner<object, StreamWorkingCopy>(
                new ProgressMonitorDialog(parent, SCMUILibraryResources.CREATE_NEW_STREAM_TITLE));
            // NewStream is set only when the run ends without error or cancellation and returns a
            // stream; a null result leaves it unset and shows no error.
            runner.Run((input, monitor) => CreateStream(projectArea, teamArea, name, monitor), null,
                delegate(object input, StreamWorkingCopy stream, bool isCancelled, Exception error)
                {
                    if (error != null)
                    {
                        ExceptionHandler.Handle(parent, SCMUILibraryResources.CREATE_NEW_STREAM_TITLE, SCMUILibraryResources.CREATE_NEW_STREAM_ERROR, error);
                    }
                    else if (!isCancelled && stream != null)
                    {
                        NewStream = stream;
                        ScmEventMediator.DefaultInstance.OnStreamCreated(this, stream);
                    }
                });
        }

        /// <summary>
        /// Creates the stream, owned by the team area when there is one, else by the project area.
        /// </summary>
        public StreamWorkingCopy CreateStream(ProjectAreaWorkingCopy projectArea, TeamAreaWorkingCopy teamArea, string name, IProgressMonitor monitor)
        {
            // The 100 units are split as 30 for component ids, 40 to create the stream, then 10
            // and 20 for the baseline steps.
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.CREATE_NEW_STREAM_MESSAGE, 100);
            try
            {
                ITeamRepository repository = projectArea.Parent;
                List<string> componentItemIds = seed == null ? null
                    : ScmClient.DefaultInstance.GetComponentIdsByWorkspace(repository, seed.ItemId, new SubProgressMonitor(monitor, 30));
                WorkspaceDTO created = ScmClient.DefaultInstance.CreateStream(repository,
                    teamArea != null ? teamArea.ItemId : projectArea.DTO.ItemId,
                    teamArea != null ? ScmClient.TEAM_AREA : ScmClient.PROJECT_AREA,
                    name, null, componentItemIds, seed, new SubProgressMonitor(monitor, 40));
                // A missing result or workspace yields null, which Show treats as nothing created.
                if (created == null || created.Workspace == null)
                {
                    return null;
                }
                // Baselines are added only after the stream exists, because AddSnapshotToWorkspace
                // needs its item id.
                if (baselineItemIds != null && baselineItemIds.Count > 0)
                {
                    GetBaselinesDTO baselines = FilesystemClient.DefaultInstance.GetBaselines(repository, baselineItemIds, new SubProgressMonitor(monitor, 10));
                    // A missing BaselinesInRepository counts as an empty array, so no components
                    // are sent.
                    List<BaselinedComponent> components = (baselines.BaselinesInRepository ?? new BaselineDTO[0])
                        .Select(b => new BaselinedComponent(b, b.ComponentItemId, null)).ToList();
                    FilesystemClient.DefaultInstance.AddSnapshotToWorkspace(repository, created.Workspace.ItemId, new List<string>(), components, new SubProgressMonitor(monitor, 20));
                }
                // The working copy's parent is the same area that owns the stream.
                return teamArea != null ? new StreamWorkingCopy(teamArea, created.Workspace) : new StreamWorkingCopy(projectArea, created.Workspace);
            }
            finally
            {
                // Done runs in finally, so progress is closed even when a call throws.
                monitor.Done();
            }
        }

        /// <summary>
        /// A stream holding the components at the baselines of the snapshot (010: a new stream
        /// from a build's snapshot).
        /// </summary>
        public NewStreamWizardController(DependencyObject parent, com.ibm.team.scm.BaselineSet snapshot)
            : this(parent, new List<string>(snapshot.BaselineItemIds ?? new string[0]))
        {
        }
    }
}
