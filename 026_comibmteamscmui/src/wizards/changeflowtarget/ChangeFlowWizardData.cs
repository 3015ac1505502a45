using System.Windows;
using System.Windows.Controls;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.wizards.changeflowtarget
{
    /// <summary>
    /// The change flow target wizard: its page picks the new target and saves it.
    /// </summary>
    public class ChangeFlowWizardData : FlowTargetPickerData
    {
        public ChangeFlowWizardData(FlowTargetInputObject input, DependencyObject parent)
            : base(input, parent, SCMUILibraryResources.ChangeFlowTarget)
        {
        }

        public override Page CreateFirstPage()
        {
            return new ChangeFlowTargetWizard(this);
        }
    }
}
