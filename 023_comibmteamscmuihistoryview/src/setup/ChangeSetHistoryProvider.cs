using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rich.rest.dto;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.scm.client;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.handlers;
using com.ibm.team.scm.ui.historyview.view;
using com.ibm.team.scm.ui.historyview.view.inputs;

namespace com.ibm.team.scm.ui.historyview.setup
{
    /// <summary>
    /// The change set history pane of a file history: the states the file went through inside a
    /// change set, whether their content is still stored, and the commands on one state. The
    /// file is read from the input when asked, since an input on a local file finds it only while
    /// its history is computed.
    /// </summary>
    public class ChangeSetHistoryProvider
    {
        private readonly ChangeSetsFromFile input;

        public ChangeSetHistoryProvider(IHistoryInput input)
        {
            this.input = (ChangeSetsFromFile)input;
        }

        private FileItemWrapper File
        {
            get { return (FileItemWrapper)input.Wrapper; }
        }

        private static ITeamRepository GetRepository(String repositoryUrl)
        {
            ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryUrl);
            if (repository == null)
            {
                throw new UnknownRepositoryException(repositoryUrl, TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories());
            }
            return repository;
        }

        public ScmIntermediateHistory ComputeChangesetHistory(String changeSetId, IProgressMonitor monitor)
        {
            FileItemWrapper file = File;
            return ScmClient.DefaultInstance.GetIntermediateHistory(GetRepository(file.RepositoryURL), file.FileItemId, changeSetId, monitor);
        }

        /// <summary>
        /// For each state of the history, in order, whether its content is still stored.
        /// </summary>
        public ContentStatusDTO[] GetContentStatus(ScmIntermediateHistory history, IProgressMonitor monitor)
        {
            if (history == null || history.Nodes == null || history.Nodes.Length == 0)
            {
                ProgressMonitorUtil.Done(monitor);
                return new ContentStatusDTO[0];
            }
            FileItemWrapper file = File;
            String[] stateIds = history.Nodes.Select(node => node.StateId).ToArray();
            String[] itemIds = Enumerable.Repeat(file.FileItemId, stateIds.Length).ToArray();
            return FilesystemClient.DefaultInstance.GetContentStatus(GetRepository(file.RepositoryURL), itemIds, stateIds, monitor);
        }

        /// <summary>
        /// For one state whose content is stored: open it, load it into the sandbox and delete
        /// its content; none for another selection.
        /// </summary>
        public ContributedMenuItem[] GetContextMenuItems(HistoryView historyView, Selection selection)
        {
            IntermediateChangeSetStateViewItem state = selection.Count == 1 ? selection.SelectedElements[0] as IntermediateChangeSetStateViewItem : null;
            if (state == null || !state.IsEnabled)
            {
                return null;
            }
            FileItemWrapper file = File;
            List<ContributedMenuItem> items = new List<ContributedMenuItem>(3);

            ContributedMenuItem openItem = new ContributedMenuItem();
            openItem.Command = HistoryCommands.OpenChangeSetFile;
            openItem.Header = HistoryCommands.OpenChangeSetFile.Text;
            openItem.MenuGroup = MenuGroup.OPEN_AND_COMPARE;
            openItem.Relevance = 8;
            openItem.CommandBindings.Add(new OpenChangeSetFileHandler(historyView, file, state.ChangeSetId, state.ChangeSetStateId).Binding);
            items.Add(openItem);

            ContributedMenuItem loadItem = new ContributedMenuItem();
            loadItem.Command = HistoryCommands.LoadFile;
            loadItem.Header = HistoryCommands.LoadFile.Text;
            loadItem.MenuGroup = MenuGroup.LOAD;
            loadItem.Relevance = 8;
            loadItem.IsEnabled = SyncCache.Instance.GetCopyFileArea() != null;
            loadItem.CommandBindings.Add(new LoadFileHandler(historyView, file, new SimpleFileStateProvider(state.ChangeSetStateId)).Binding);
            items.Add(loadItem);

            ContributedMenuItem deleteItem = new ContributedMenuItem();
            deleteItem.Command = HistoryCommands.DeleteContent;
            deleteItem.Header = HistoryCommands.DeleteContent.Text;
            deleteItem.MenuGroup = MenuGroup.Delete;
            deleteItem.Relevance = 2;
            deleteItem.Icon = ImagePool.GetImage(ImagePool.DELETE_ICON, ImagePool.ENABLED);
            deleteItem.CommandBindings.Add(new DeleteContentHandler(historyView, file, state.ChangeSetStateId).Binding);
            items.Add(deleteItem);

            return items.ToArray();
        }
    }
}
