using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui.handlers;

namespace com.ibm.team.filesystem.ui.handlers
{
    /// <summary>
    /// Base of the handlers that replace the content of workspaces or components in their flow
    /// target with the content they have here.
    /// </summary>
    public abstract class ReplaceInFlowTargetHandler : OperationCommandHandler
    {
        protected ReplaceInFlowTargetHandler(DependencyObject parentControl, ICommand command)
            : base(parentControl, command)
        {
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResources.ReplaceInFlowTargetTitle; }
        }

        protected override string ErrorMessage
        {
            get { return FilesystemUIResources.ProblemReplacingComponent; }
        }
    }
}
