using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui.wizards.changeflowtarget
{
    /// <summary>
    /// A one-page wizard that picks a workspace or stream for the workspace (and component)
    /// that its input names, such as a new flow target.
    /// </summary>
    public abstract class FlowTargetPickerData : WizardControllerWithOperationRunner
    {
        protected FlowTargetPickerData(FlowTargetInputObject input, DependencyObject parent, string title)
            : base(parent, title)
        {
            Input = input;
            WizardData = this;
        }

        public FlowTargetInputObject Input { get; private set; }

        public override Page CreateNextPage(Page currentPage)
        {
            return null;
        }
    }
}
