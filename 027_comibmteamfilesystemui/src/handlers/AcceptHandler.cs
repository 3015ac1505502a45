/*
 * Builds an accept (workspace update) operation from rows of the pending changes tree, using
 * either the selected rows or every visible row depending on whether the command came from a
 * button. CreateOperation and EvaluateCanExecute pick the rows the same way. The command is
 * enabled only when those rows hold incoming changes and no component has more than one incoming
 * baseline among them. On execution the rows are sorted by type into component, baseline and
 * change-set target lists, which are handed to WorkspaceUpdateByAcceptOperation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;
using ICommand = System.Windows.Input.ICommand;
using IProgressMonitor = com.ibm.team.foundation.core.operationrunner.IProgressMonitor;
namespace com.ibm.team.filesystem.ui.handlers {
    public class AcceptHandler : WorkspaceUpdateByAcceptHandler, IMenuItemProvider {
        /// <summary>
        /// Passed as the command parameter: BUTTON means act on all visible nodes, while
        /// CONTEXTMENU or a missing parameter means act on the selection.
        /// </summary>
        public enum CommandSource {
            CONTEXTMENU,
            BUTTON
        }
        private readonly PendingChangesControl _control;
        public AcceptHandler(PendingChangesControl control)
            : base(control, PendingChangesCommands.Accept) {
            _control = control;
            OperationContext = new OperationInVSContext(control);
        }
        public ContributedMenuItem GetContributedMenuItem() {
            // Supplies the menu entry for the Accept command in the change-set action group; the
            // binding ties the entry to this handler's execute and can-execute logic.
            return new ContributedMenuItem() {
                Command = PendingChangesCommands.Accept,
                Header = PendingChangesCommands.Accept.Text,
                Icon = Icons.GetImage("images\\accept_action.gif"),
                CommandBindings = { Binding },
                MenuGroup = MenuGroup.CHANGESET_ACTION,
                Relevance = 8,
            };
        }
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea) {
            List<TreeItem> tis;
            // A null parameter falls through to the selection branch, so invocations without a
            // parameter use the selected items.
            if (ea.Parameter != null && (CommandSource)ea.Parameter == CommandSource.BUTTON) {
                tis = _control.GetVisibleNodes();
            } else {
                tis = _control.GetSelectedItems();
            }
            if (tis == null || tis.Count == 0) {
                return null;
            }
            // The context receives every chosen row before filtering, including rows that produce
            // no target.
            OperationContext.SetContext(tis);
            List<WorkspaceArtifact> workspaceTargets = new List<WorkspaceArtifact>();
            List<ComponentArtifact> componentTargets = new List<ComponentArtifact>();
            List<BaselineArtifact> baselineTargets = new List<BaselineArtifact>();
            List<ChangeSetArtifact> changesetTargets = new List<ChangeSetArtifact>();
            foreach (TreeItem rootTI in tis) {
                if (rootTI.Type == TreeItemType.WORKSPACE) {
                    // A workspace row is expanded one level: each child that converts to a
                    // component artifact becomes a component target, and other children are
                    // skipped. For example, a workspace row with two component children adds two
                    // component targets.
                    foreach (TreeItem compTI in rootTI) {
                        ComponentArtifact ca = compTI.ToArtifact() as ComponentArtifact;
                        if (ca != null) {
                            componentTargets.Add(ca);
                        }
                    }
                } else {
                    // Component and INCOMING rows both become component targets; rows of any type
                    // not tested here add nothing.
                    if (rootTI.Type == TreeItemType.COMPONENT || rootTI.Type == TreeItemType.INCOMING) {
                        componentTargets.Add(rootTI.ToArtifact() as ComponentArtifact);
                    } else if (rootTI.Type == TreeItemType.INCOMING_BASELINE) {
                        baselineTargets.Add(rootTI.ToArtifact() as BaselineArtifact);
                    } else if (rootTI.Type == TreeItemType.INCOMING_CHANGESET) {
                        changesetTargets.Add(rootTI.ToArtifact() as ChangeSetArtifact);
                    }
                }
            }
            // When no row matched, for example when every row is of an untested type, no operation
            // is created.
            if (workspaceTargets.Count == 0 && componentTargets.Count == 0 && baselineTargets.Count == 0 &&
                changesetTargets.Count == 0) {
                return null;
            }
            return new WorkspaceUpdateByAcceptOperation(workspaceTargets, componentTargets, baselineTargets, changesetTargets);
        }
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args) {
            List<TreeItem> tis;
            if (args.Parameter != null && (CommandSource)args.Parameter == CommandSource.BUTTON) {
                tis = _control.GetVisibleNodes();
            } else {
                tis = _control.GetSelectedItems();
            }
            if (tis == null || tis.Count == 0) {
                return false;
            }
            // Rejects rows with no incoming change, and rows that would bring more than one
            // baseline into a single component.
            if (!TreeItemsUtil.AreThereIncoming(tis)) {
                return false;
            }
            if (TreeItemsUtil.AreThereMultipleBaselinesPerComponent(tis)) {
                return false;
            }
            return true;
        }
    }
}
