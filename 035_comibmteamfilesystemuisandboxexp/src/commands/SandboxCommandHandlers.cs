/*
 * Factories that turn the sandbox tree view into WPF command bindings for the sandbox actions.
 * Each method builds one handler around the given tree view and returns only its Binding. The
 * caller adds that binding to a control's CommandBindings. The Explore and Open Solution or
 * Project bindings need the CustomTreeView subtype. The others accept any TreeView.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.ui.sandboxexplorer.dialogs;
using com.ibm.team.filesystem.ui.sandboxexplorer.handlers;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.filesystem.ui.sandboxexplorer.teamartifact;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.common.preferences;
using com.ibm.team.scm.ui.dialogs;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.commands
{
    /// <summary>
    /// Every factory builds a new handler on each call, so calling one twice gives two separate
    /// bindings for the same command.
    /// </summary>
    public static class SandboxCommandHandlers
    {
        public static CommandBinding CreateRemoveSandboxCommandBinding(TreeView selectedTreeView)
        {
            var handler = new RemoveSandboxCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        public static CommandBinding CreateOpenInWindowsExplorerCommandBinding(TreeView selectedTreeView)
        {
            // This is the only factory here that passes the routed command itself. The other
            // handlers take their command from their own constructors.
            var handler = new OpenInWindowsExplorerCommandHandler(selectedTreeView, SandboxCommands.OpenInWindowsExplorer);
            return handler.Binding;
        }

        public static CommandBinding CreateCopySandboxLocationCommandBinding(TreeView selectedTreeView)
        {
            var handler = new CopySandboxLocationCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        public static CommandBinding CreateSetSandboxCommandBinding(TreeView selectedTreeView)
        {
            var handler = new SetSandboxCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        /// <summary>
        /// Takes a CustomTreeView instead of a plain TreeView, so it cannot be wired to an ordinary
        /// tree.
        /// </summary>
        public static CommandBinding CreateExploreSandboxCommandBinding(CustomTreeView selectedTreeView)
        {
            var handler = new ExploreSandboxCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        public static CommandBinding CreateOpenSolutionOrProjectCommandBinding(CustomTreeView selectedTreeView)
        {
            var handler = new OpenProjectOrSolutionCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        /// <summary>
        /// The handler shows the new sandbox dialog when the binding executes.
        /// </summary>
        public static CommandBinding CreateNewSandboxCommandBinding(TreeView selectedTreeView)
        {
            var handler = new NewSandboxCommandHandler(selectedTreeView);
            return handler.Binding;
        }
    }
}
