using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.ui.usercontrols;
using com.ibm.team.foundation.ui.wizards;

namespace com.ibm.team.scm.ui.wizards.loadrepositoryworkspace
{
    public partial class LoadRepositoryWorkspaceResyncPageFn2 : Page
    {
        private readonly LoadWizardData data;
        public LoadRepositoryWorkspaceResyncPageFn2(LoadWizardData data)
        {
            this.data = data;
            InitializeComponent();

            // Lists the files that would be overwritten, collected earlier in the wizard's shared
            // data.
            OverWriteContent._List.ItemsSource = data.loadProblems;

            // With an automatic reload there is no earlier page to return to, so Back is hidden.
            if (data.AutomaticReload)
            {
                _Button_Back.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Move to the previous page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnClickBackButton(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        /// <summary>
        /// Cancel the wizard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickCancelButton(object sender, RoutedEventArgs e)
        {
            data.OnReturn(this, new WizardReturnEventArgs(WizardResult.Canceled, data));

        }

        /// <summary>
        /// Accept the changes in the wizard and close the wizard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnClickFinishButton(object sender, RoutedEventArgs e)
        {
            // Finishing here accepts the overwrites; the shared data is returned unchanged.
            data.OnReturn(this, new WizardReturnEventArgs(WizardResult.Finished, data));
        }

    }
}
