/*
 * Renames the item behind the selected tree node, with three subclasses for workspaces, streams
 * and components. The generic base binds a routed command and enables it only when the selected
 * node's handle is of type T. It asks for the new name, runs the rename behind a progress dialog,
 * and on success calls Renamed. Each subclass supplies the texts, how to read the current name,
 * the repository call, and the local update with its event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.handlers
{
    /// <summary>
    /// Renames the item of the tree's selected node: asks for the new name, sends it to the
    /// repository with progress, and tells the views.
    /// </summary>
    public abstract class RenameCommandHandler<T> where T : class
    {
        private readonly TreeView tree;
        private readonly RoutedUICommand command;

        protected RenameCommandHandler(TreeView tree, RoutedUICommand command)
        {
            this.tree = tree;
            this.command = command;
        }

        public CommandBinding Binding
        {
            // A new CommandBinding is built on every read. Each one ties the command to this
            // handler's execute and can-execute methods.
            get { return new CommandBinding(command, CmdExecuted, CmdCanExecute); }
        }

        private T Selected
        {
            get
            {
                // A missing tree, a node that is not a TreeItem, or a handle of another type all
                // give null, which disables the command.
                TreeItem item = tree == null ? null : tree.SelectedItem as TreeItem;
                return item == null ? null : item.Handle as T;
            }
        }

        private void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Selected != null;
        }

        private void CmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection is read again and checked for null here, so executing does not rely on
            // an earlier CanExecute result.
            T selected = Selected;
            if (selected == null)
            {
                return;
            }
            InputDialog dialog = new InputDialog(tree, SCMUILibraryResources.RENAME_TITLE, Message, NameOf(selected));
            // Stops on cancel, a null or empty result, or an unchanged name. The comparison is
            // exact and case-sensitive, so "Dev" to "dev" still renames.
            if (WPFUtil.ShowModalDialog(dialog) != true || String.IsNullOrEmpty(dialog.Result) || dialog.Result == NameOf(selected))
            {
                return;
            }
            string newName = dialog.Result;
            OperationRunner<T, object> runner = new OperationRunner<T, object>(new ProgressMonitorDialog(tree, SCMUILibraryResources.RENAME_TITLE));
            // The selected item is passed as the runner's input and comes back as item in both
            // delegates.
            runner.Run(delegate(T item, IProgressMonitor monitor)
            {
                // One unit of work, handed in full to the subclass's Rename.
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.RENAME_TITLE, 1);
                try
                {
                    Rename(item, newName, new SubProgressMonitor(monitor, 1));
                    return null;
                }
                finally
                {
                    monitor.Done();
                }
            }, selected, delegate(T item, object result, bool isCancelled, Exception error)
            {
                if (error != null)
                {
                    // Only errors are reported. A cancel leaves the local copy untouched and shows
                    // nothing.
                    ExceptionHandler.Handle(tree, SCMUILibraryResources.RENAME_TITLE, FailedMessage, error);
                }
                else if (!isCancelled)
                {
                    // Runs only after the repository call finished without error or cancel, so
                    // local names change only on success.
                    Renamed(item, newName);
                }
            });
            // Reached only after a rename was started. The early returns leave the event
            // unhandled.
            e.Handled = true;
        }

        protected abstract string Message { get; }

        protected abstract string FailedMessage { get; }

        /// <summary>
        /// Gives the current name, used both as the dialog's starting text and to detect an
        /// unchanged name.
        /// </summary>
        protected abstract string NameOf(T item);

        /// <summary>
        /// Runs inside the operation and gets a sub-monitor of one unit. An exception from it ends
        /// up as the error in the completion callback.
        /// </summary>
        protected abstract void Rename(T item, string newName, IProgressMonitor monitor);

        protected abstract void Renamed(T item, string newName);
    }

    public class RenameWorkspaceCommandHandler : RenameCommandHandler<WorkspaceWorkingCopy>
    {
        public RenameWorkspaceCommandHandler(TreeView tree) : base(tree, SCMUILibraryCommands.RenameWorkspace) { }

        protected override string Message { get { return SCMUILibraryResources.RENAME_WORKSPACE_MESSAGE; } }

        protected override string FailedMessage { get { return SCMUILibraryResources.RENAME_WORKSPACE_FAILED_MESSAGE; } }

        protected override string NameOf(WorkspaceWorkingCopy item) { return item.DTO.Name; }

        protected override void Rename(WorkspaceWorkingCopy item, string newName, IProgressMonitor monitor)
        {
            // Workspaces and streams use the same client call. Workspaces pass their Parent and
            // false here, while streams pass their Repository and true.
            FilesystemClient.DefaultInstance.RenameWorkspace(item.Parent, item.DTO.ItemId, newName, false, monitor);
        }

        protected override void Renamed(WorkspaceWorkingCopy item, string newName)
        {
            // The local name is updated before the event, so listeners read the new name.
            item.DTO.Name = newName;
            ScmEventMediator.DefaultInstance.OnWorkspaceRenamed(this, item);
        }
    }

    public class RenameStreamCommandHandler : RenameCommandHandler<StreamWorkingCopy>
    {
        public RenameStreamCommandHandler(TreeView tree) : base(tree, SCMUILibraryCommands.RenameStream) { }

        protected override string Message { get { return SCMUILibraryResources.RENAME_STREAM_MESSAGE; } }

        protected override string FailedMessage { get { return SCMUILibraryResources.RENAME_STREAM_FAILED_MESSAGE; } }

        protected override string NameOf(StreamWorkingCopy item) { return item.DTO.Name; }

        protected override void Rename(StreamWorkingCopy item, string newName, IProgressMonitor monitor)
        {
            FilesystemClient.DefaultInstance.RenameWorkspace(item.Repository, item.DTO.ItemId, newName, true, monitor);
        }

        protected override void Renamed(StreamWorkingCopy item, string newName)
        {
            item.DTO.Name = newName;
            // Streams also refresh their display name after the rename, which the workspace
            // handler does not do.
            item.UpdateDisplayName();
            ScmEventMediator.DefaultInstance.OnStreamRenamed(this, item);
        }
    }

    public class RenameComponentCommandHandler : RenameCommandHandler<ComponentWorkingCopy>
    {
        public RenameComponentCommandHandler(TreeView tree) : base(tree, SCMUILibraryCommands.RenameComponent) { }

        protected override string Message { get { return SCMUILibraryResources.RENAME_COMPONENT_MESSAGE; } }

        protected override string FailedMessage { get { return SCMUILibraryResources.RENAME_COMPONENT_FAILED_MESSAGE; } }

        protected override string NameOf(ComponentWorkingCopy item) { return item.Name; }

        protected override void Rename(ComponentWorkingCopy item, string newName, IProgressMonitor monitor)
        {
            FilesystemClient.DefaultInstance.RenameComponent(item.Repository, item.ItemId, newName, monitor);
        }

        protected override void Renamed(ComponentWorkingCopy item, string newName)
        {
            // Components change their name through SetName. The event gets the repository, the
            // parent, a one-element list and false.
            item.SetName(newName);
            ScmEventMediator.DefaultInstance.OnComponentRenamed(this, item.Repository, item.Parent, new List<ComponentWorkingCopy> { item }, false);
        }
    }
}
