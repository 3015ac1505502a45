using System.Windows.Controls;

namespace com.ibm.team.foundation.ui.wizards
{
    /// <summary>
    /// A page of a wizard that its WizardController shows. Next shows the page that the
    /// controller makes next, Back the previous one; Finish and Cancel end the wizard.
    /// </summary>
    public class RTCPage : Page, IWizardNavigationHandler
    {
        public RTCPage()
        {
        }

        public RTCPage(WizardController controller)
            : this(controller != null ? controller.DialogTitle : null, controller)
        {
        }

        public RTCPage(string title, WizardController controller)
        {
            Controller = controller;
            if (title != null)
            {
                Title = title;
                WindowTitle = title;
            }
        }

        public WizardController Controller { get; protected set; }

        public virtual void GoBack()
        {
            if (NavigationService != null && NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Stays on this page when the controller makes no next page.
        /// </summary>
        public virtual void GoNext()
        {
            Page next = Controller.CreateNextPage(this);
            if (next != null && NavigationService != null)
            {
                NavigationService.Navigate(next);
            }
        }

        public virtual void Finish()
        {
            Controller.OnReturn(this, new WizardReturnEventArgs(WizardResult.Finish, Controller.WizardData));
        }

        public virtual void Cancel()
        {
            Controller.OnReturn(this, new WizardReturnEventArgs(WizardResult.Cancel, Controller.WizardData));
        }
    }
}
