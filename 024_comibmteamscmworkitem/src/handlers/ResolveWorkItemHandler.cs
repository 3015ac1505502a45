/*
 * Resolves the work items chosen in the pending changes view by handing the wrapped work items to
 * a ResolveWorkItemOperation. The command is enabled only for a non-empty list whose work items
 * all come from the same repository.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.scm.workitem.commands;
using com.ibm.team.scm.workitem.operations;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.foundation.ui.handlers;

namespace com.ibm.team.scm.workitem.handlers
{
    public class ResolveWorkItemHandler : OperationCommandHandler
    {
        /// <summary>
        /// Passed unchanged to the operation; the handler keeps no other state about the selection.
        /// </summary>
        private List<PcWorkItemWrapper> wrapperList;

        public ResolveWorkItemHandler(DependencyObject control, List<PcWorkItemWrapper> wrapperList)
            : base(control, ScmWorkItemCommands.ResolveWorkItem)
        {
            this.wrapperList = wrapperList;
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResourceUtil.ResolveWorkItems; }
        }

        protected override string ErrorMessage
        {
            get { return FilesystemUIResourceUtil.ProblemResolvingWorkItems; }
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            return new ResolveWorkItemOperation(wrapperList);
        }

        /// <summary>
        /// Returns false for a null or empty list.
        /// </summary>
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if (wrapperList == null || wrapperList.Count == 0)
                return false;

            // With several work items, the first repository URL becomes the reference; any
            // differing URL disables the command. For example, two items from repository A and one
            // from B return false.
            if (wrapperList.Count > 1)
            {
                String repositoryUrl = null;
                foreach (PcWorkItemWrapper wrapper in wrapperList)
                {
                    string wrapperRepoUrl = wrapper.RepositoryURL;
                    if (repositoryUrl == null)
                    {
                        repositoryUrl = wrapperRepoUrl;
                    }
                    else if (!repositoryUrl.Equals(wrapperRepoUrl))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
