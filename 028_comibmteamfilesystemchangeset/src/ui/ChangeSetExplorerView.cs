using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.filesystem.changeset.commands;
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.filesystem.changeset.handler;
using com.ibm.team.filesystem.changeset.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;

namespace com.ibm.team.filesystem.changeset.ui
{
    /// <summary>
    /// The view of the change set explorer's tool window: a toolbar (refresh, the changes and the
    /// structural page, expand, collapse) over the active page. ShowChangeSets loads the input's
    /// change sets in the background and then shows them on the page the input asks for.
    /// </summary>
    public class ChangeSetExplorerView : UserControl
    {
        private readonly ContentControl pageHost = new ContentControl();
        private ChangeSetConfigInput currentInput;
        private RawChangeSetDataProvider currentDataProvider;
        private ChangeSetBaseControl activePage;
        private bool loading;

        public event EventHandler<CaptionArgs> CaptionSet;

        public ChangeSetExplorerView()
        {
            ToolBar toolBar = new ToolBar();
            toolBar.Items.Add(new Button { Content = ChangeSetExplorerResources.Refresh, Command = ChangeSetExplorerCommands.RefreshView });
            toolBar.Items.Add(new Button { Content = ChangeSetExplorerResources.ChangeSets, Command = ChangeSetExplorerCommands.ShowChangeSetChanges });
            toolBar.Items.Add(new Button { Content = ChangeSetExplorerResources.StructuralChanges, Command = ChangeSetExplorerCommands.ShowStructuralChanges });
            toolBar.Items.Add(new Button { Content = ChangeSetExplorerResources.Expand, Command = ChangeSetExplorerCommands.ExpandToolBarButton });
            toolBar.Items.Add(new Button { Content = ChangeSetExplorerResources.Collapse, Command = ChangeSetExplorerCommands.Collapse });
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(toolBar, Dock.Top);
            panel.Children.Add(toolBar);
            panel.Children.Add(pageHost);
            Content = panel;

            CommandBindings.Add(new RefreshViewHandler(this).CreateBinding());
            CommandBindings.Add(new ShowChangeSetChangeViewHandler(this).CreateBinding());
            CommandBindings.Add(new ShowStructuralChangeViewHandler(this).CreateBinding());
            CommandBindings.Add(new ExpandViewToolBarButtonHandler(this).CreateBinding());
            CommandBindings.Add(new CollapseViewHandler(this).CreateBinding());
        }

        /// <summary>
        /// Shows the change sets in the view, in the context of the workspace.
        /// </summary>
        public static void ShowChangeSets(string[] changeSetIDs, string repositoryURL, string workspaceID, ChangeSetExplorerView view)
        {
            BaseHandler.ShowChangeSets(repositoryURL, workspaceID, changeSetIDs, view);
        }

        /// <summary>
        /// Loads the input's change sets in the background and shows them; the input becomes the
        /// one a refresh shows again. A failure is reported and leaves the view as it was.
        /// </summary>
        public void ShowChangeSets(ChangeSetConfigInput input)
        {
            loading = true;
            OperationRunner<ChangeSetConfigInput, RawChangeSetDataProvider> runner =
                new OperationRunner<ChangeSetConfigInput, RawChangeSetDataProvider>(new VsStatusbarProgressViewer(this, ChangeSetExplorerResources.FetchingChangeSets));
            runner.Run(RawChangeSetDataProvider.Load, input, delegate(ChangeSetConfigInput arg, RawChangeSetDataProvider result, bool isCancelled, Exception error)
            {
                loading = false;
                if (error != null)
                {
                    ExceptionHandler.Handle(ChangeSetExplorerResources.ShowChangeset, ChangeSetExplorerResources.ProblemDisplayingChangeSets, error);
                }
                if (isCancelled || error != null || result == null)
                {
                    return;
                }
                currentInput = arg;
                currentDataProvider = result;
                SwitchView(arg.DisplayType == ChangeSetConfigInput.STRUCTURAL ? ChangeSetConfigInput.STRUCTURAL : ChangeSetConfigInput.CHANGESET);
                OnCaptionSet(String.Format(arg.Mode == ChangeSetConfigInput.OpenMode.LinkedGroup ? ChangeSetExplorerResources.RelatedChangeSetCount : ChangeSetExplorerResources.ChangeSetCount,
                    ChangeSetExplorerResources.ToolWindowTitle, result.ChangeSets.Length));
            });
        }

        /// <summary>
        /// Shows the current data on the page with the id (the changes or the structural page).
        /// </summary>
        public void SwitchView(string pageID)
        {
            if (currentDataProvider == null)
            {
                return;
            }
            activePage = ChangeSetConfigInput.STRUCTURAL.Equals(pageID)
                ? new StructuralChangesControl(currentDataProvider)
                : new ChangeSetChangesControl(currentDataProvider);
            ChangesetTreeItem.control = activePage;
            pageHost.Content = activePage;
        }

        public string GetActivePageID()
        {
            return activePage != null ? activePage.PageID : String.Empty;
        }

        public RawChangeSetDataProvider GetCurrentDataProvider()
        {
            return currentDataProvider;
        }

        public ChangeSetConfigInput GetCurrentInputConfig()
        {
            return currentInput;
        }

        /// <summary>
        /// False while change sets are being loaded.
        /// </summary>
        public bool IsSafeToSwitchOrRefresh()
        {
            return !loading;
        }

        public void ExpandView()
        {
            if (activePage != null)
            {
                activePage.ExpandAll(true);
            }
        }

        public void CollapseView()
        {
            if (activePage != null)
            {
                activePage.ExpandAll(false);
            }
        }

        protected void OnCaptionSet(string caption)
        {
            EventHandler<CaptionArgs> handler = CaptionSet;
            if (handler != null)
            {
                handler(this, new CaptionArgs(caption));
            }
        }
    }
}
