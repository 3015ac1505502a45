/*
 * Locks a fixed list of files supplied at construction, without looking at any selection.
 * CreateOperation wraps that same list in a LockResourcesOperation each time it runs. The command
 * is enabled only while the list is non-null and non-empty, and ActionTitle and ErrorMessage give
 * the base handler its lock-specific texts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using IProgressMonitor = com.ibm.team.foundation.core.operationrunner.IProgressMonitor;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.foundation.ui.wpf;
namespace com.ibm.team.filesystem.ui.handlers {

    public class LockResourcesHandler : OperationCommandHandler {

        /// <summary>
        /// The caller's list object is stored as is, so changes the caller later makes to it are
        /// seen by both CreateOperation and EvaluateCanExecute.
        /// </summary>
        private readonly List<FileItemWrapper> fileItemWrappers;

        public LockResourcesHandler(DependencyObject parent, List<FileItemWrapper> fileItemWrappers)
            : base(parent, PendingChangesCommands.LockResources) {
            this.fileItemWrappers = fileItemWrappers;
        }

        public override String ActionTitle {
            get { return FilesystemUIResources.LockResourcesTitle; }
        }

        protected override String ErrorMessage {
            get { return FilesystemUIResources.LockResourcesFailed; }
        }

        protected override AbstractOperation CreateOperation(Object sender, ExecutedRoutedEventArgs ea) {
            // Each execution builds a new operation over the same list.
            return new LockResourcesOperation(fileItemWrappers);
        }

        protected override bool EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args) {
            if (fileItemWrappers == null || fileItemWrappers.Count == 0) {
                return false;
            }
            return true;
        }
    }
}
