/*
 * Binds the ResolveWorkItem command to a fixed list of work-item wrappers. EvaluateCanExecute
 * decides whether the command is available. On execution, CreateOperation builds a
 * ResolveWorkItemOperation over the same list. ActionTitle and ErrorMessage supply the title and
 * failure text through overrides of the base handler.
 */
namespace com.ibm.team.scm.workitem.handlers
{
    using System.Collections.Generic;
    using System.Windows.Input;

    using com.ibm.team.filesystem.common.wrappers;
    using com.ibm.team.filesystem.ui.util;
    using com.ibm.team.foundation.core.operations;
    using com.ibm.team.foundation.ui.handlers;
    using com.ibm.team.scm.workitem.commands;
    using com.ibm.team.scm.workitem.operations;

    using System.Windows;
    using com.ibm.team.foundation.core.wrappers;

    internal class ResolveWorkItemHandler : OperationCommandHandler
    {
        /// <summary>
        /// The caller's list is held by reference, so changes the caller makes to it later are seen
        /// by both the availability check and the operation.
        /// </summary>
        private List<PcWorkItemWrapper> wrapperList;

        public ResolveWorkItemHandler(DependencyObject control, List<PcWorkItemWrapper> wrapperList)
            : base(control, ScmWorkItemCommands.ResolveWorkItem)
        {
            this.wrapperList = wrapperList;
        }

        public override string ActionTitle
        {
            get
            {
                return ResourceUtil.ResolveWorkItems;
            }
        }

        protected override string ErrorMessage
        {
            get { return ResourceUtil.ProblemResolvingWorkItems; }
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            return new ResolveWorkItemOperation(this.wrapperList);
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // With no wrappers, the command is disabled.
            if (this.wrapperList == null || this.wrapperList.Count == 0)
            {
                return false;
            }

            // Several wrappers must all share one repository URL. For example, wrappers from
            // repositories A, A and B return false at the B wrapper. A single wrapper skips this
            // check.
            if (this.wrapperList.Count > 1)
            {
                string repoUrl = null;
                foreach (PcWorkItemWrapper wrapper in wrapperList)
                {
                    string url = wrapper.RepositoryURL;
                    // If the first URL is null, repoUrl stays null, and the next URL becomes the
                    // reference.
                    if (repoUrl == null)
                    {
                        repoUrl = url;
                    }
                    else if (!repoUrl.Equals(url))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
