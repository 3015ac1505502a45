using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using com.ibm.team.foundation.ui.wizards;

namespace com.ibm.team.workitem.ui.wizards.common
{
    /*
     * Wizard pages report their result through the OverrideReturn event instead of OnReturn.
     * This keeps the OnReturn handling of a page from being fired again when a result
     * comes back from one of the pages that follow it; the page or its owner can
     * subscribe to OverrideReturn to respond to that result.
     */
    public class OverridePageFunction : PageFunction<WizardResult>
    {
        /// <summary>
        /// Raised instead of OnReturn, so a page's own return handling does not fire again when a
        /// later page reports its result.
        /// </summary>
        public event ReturnEventHandler<WizardResult> OverrideReturn;

        public void OverrideOnReturn(ReturnEventArgs<WizardResult> e)
        {
            // Invoke the OverrideReturn event
            if (this.OverrideReturn != null)
            {
                this.OverrideReturn(this, e);
            }
        }
    }
}
