/*
 * First page of the connect-to-project-area wizard, where the user picks an existing repository
 * connection or a new one. It shares ConnectToProjectAreaWizardData with the controller and uses
 * it as its data context. On construction it preselects a repository, and it keeps the data's
 * selection in step with the list box. GoNext records the choice and navigates to the next page,
 * logging in first when an existing connection is chosen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.common;
namespace com.ibm.team.process.ui.wizards.connecttoprojectarea
{
    /// <summary>
    /// Interaction logic for ConnectProjAreaPageFn1.xaml
    /// </summary>
    public partial class ConnectProjAreaPageFn1 : RTCPage
    {
        private ConnectToProjectAreaWizardData data;

        public ConnectProjAreaPageFn1(WizardController wizardController): base(wizardController)
        {
            data = Controller.WizardData as ConnectToProjectAreaWizardData;
            DataContext = data;
            InitializeComponent();

            ButtonPanel.SetNavigationHandler(this);
            // With no known connections, only the new-connection option can be chosen.
            if (data.RepositoryListSource.Count == 0)
            {
                RadioButton_CreateNewRepositoryConnection.IsChecked = true;
                RadioButton_ExistingRepositoryConnection.IsEnabled = false;
            }
            else
            {
                RadioButton_ExistingRepositoryConnection.IsChecked = true;
                ListBox_Repositories.Focus();
                // With no earlier selection, the first repository is chosen in both the list box
                // and the data.
                if (data.SelectedRepository == null)
                {
                    ListBox_Repositories.SelectedIndex = 0;
                    data.SelectedRepository = data.RepositoryListSource[0];
                }
                else
                {
                    // An earlier selection is matched by handle with RepositoryComparer; if none
                    // matches, index stays 0 and the first item is selected. Example: a handle
                    // equal to the third item's gives index 2.
                    if (data.SelectedRepository.Handle != null)
                    {
                        int index = 0;
                        for(int i = 0; i< data.RepositoryListSource.Count; i++)
                        {
                            if (new RepositoryComparer().Equals(data.SelectedRepository.Handle, data.RepositoryListSource[i].Handle))
                            {
                                index = i;
                                break;
                            }
                        }
                        ListBox_Repositories.SelectedIndex = index;
                    }
                }
            }
        }

        private void OnSelectRepoConn(object sender, SelectionChangedEventArgs args)
        {
            ListBox_RepositorySourceItem selectedRepo = ListBox_Repositories.SelectedItem as ListBox_RepositorySourceItem;
            // Selections that are not repository items, such as a cleared selection giving null,
            // leave the data unchanged.
            if (selectedRepo != null)
            {
                data.SelectedRepository = selectedRepo;
            }
        }

        public override void GoNext()
        {
            if (RadioButton_ExistingRepositoryConnection.IsChecked == true)
            {
                data.IsCreateNewRepository = false;
                // A selected entry with a null handle does nothing and the page stays put.
                if (data.SelectedRepository.Handle != null)
                {
                    // Login is attempted only when needed. The page moves on only if the state
                    // then reads logged in; otherwise it stays on this page.
                    if (data.SelectedRepository.Handle.State != TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        RepositoryConnectionUtils.Login(Parent, data.SelectedRepository.Handle);
                    }
                    if (data.SelectedRepository.Handle.State == TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        NavigationService.Navigate(Controller.CreateNextPage(this));
                    }
                }
            }
            else if (RadioButton_CreateNewRepositoryConnection.IsChecked == true)
            {
                // A new connection moves to the next page without any login.
                data.IsCreateNewRepository = true;
                NavigationService.Navigate(Controller.CreateNextPage(this));
            }
        }
    }
}
