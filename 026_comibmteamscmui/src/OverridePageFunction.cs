using System.Windows.Navigation;
using com.ibm.team.foundation.ui.wizards;

namespace com.ibm.team.scm.ui
{
    /// <summary>
    /// A page of the share wizard. Pages report their result through OverrideReturn instead of
    /// OnReturn, so a page's own return handling does not fire again when a later page reports.
    /// </summary>
    public class OverridePageFunction : PageFunction<WizardReturnEventArgs>
    {
        public event ReturnEventHandler<WizardReturnEventArgs> OverrideReturn;

        public void OverrideOnReturn(ReturnEventArgs<WizardReturnEventArgs> e)
        {
            if (this.OverrideReturn != null)
            {
                this.OverrideReturn(this, e);
            }
        }
    }
}
