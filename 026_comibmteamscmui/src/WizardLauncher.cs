/*
 * Starts a navigation-based wizard: on Start it opens a first page, then relays that page's result
 * to WizardReturn subscribers and ends itself.
 */
using System;
using System.Windows.Navigation;
using com.ibm.team.foundation.ui.wizards;

namespace com.ibm.team.scm.ui
{
    public class WizardLauncher : OverridePageFunction
    {
        public event WizardReturnEventHandler WizardReturn;

        private WizardInput wizardInput;

        private WizardOutput wizardOutput = new WizardOutput();

        public
        WizardLauncher(WizardInput wizardInput)
        {
            this.wizardInput = wizardInput;
        }

        protected override
        void Start()
        {
            base.Start();

            // Keeps this instance alive in the navigation journal to handle the page's return.
            this.KeepAlive = true;

            // Both possible first pages get the same input and this launcher's single output
            // object.
            OverridePageFunction nextPage = new SelectComponentPage(wizardInput, wizardOutput);
            if (wizardInput.ReviewIgnores)
            {
                nextPage = new ReviewIgnoresPage(wizardInput, wizardOutput);
            }

            nextPage.OverrideReturn += this.wizardPage_Return;

            this.NavigationService.Navigate(nextPage);
        }

        public void
        wizardPage_Return(Object sender, ReturnEventArgs<WizardReturnEventArgs> e)
        {
            if (WizardReturn != null)
            {
                WizardReturn(this, e.Result);
            }

            // Subscribers get the result first, then the launcher returns null itself.
            this.OnReturn(null);
        }
    }
}
