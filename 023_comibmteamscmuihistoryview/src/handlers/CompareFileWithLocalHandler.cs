/*
 * A command handler that compares one file, as a change set holds it, with its sandbox copy:
 * CreateOperation wraps the file and change set id given at construction in a
 * CompareFileWithLocalOperation.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm.ui.historyview.commands;

namespace com.ibm.team.scm.ui.historyview.handlers
{
    /// <summary>
    /// Opens a compare editor between the file's state in the change set and its copy in the
    /// sandbox.
    /// </summary>
    public class CompareFileWithLocalHandler : OperationCommandHandler
    {
        /// <summary>
        /// Both fields are fixed at construction, so every execution of this handler compares the
        /// same file against the same change set.
        /// </summary>
        private readonly FileItemWrapper input;

        private readonly String changeSetItemId;

        public CompareFileWithLocalHandler(DependencyObject parent, FileItemWrapper input, String changeSetItemId)
            : base(parent, HistoryCommands.CompareWithLocal)
        {
            this.input = input;
            this.changeSetItemId = changeSetItemId;
        }

        public override string ActionTitle
        {
            get { return ScmUILibraryCommonMessages.CompareWithLocal; }
        }

        protected override String ErrorMessage
        {
            get { return ScmUIHistoryViewResources.ComparingWithLocalFile_error_message; }
        }

        /// <summary>
        /// Builds a fresh operation on each call; the sender and event arguments are not used.
        /// </summary>
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            return new CompareFileWithLocalOperation(input, changeSetItemId);
        }
    }
}
