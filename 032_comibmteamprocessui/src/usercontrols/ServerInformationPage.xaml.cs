/*
 * Code-behind for a WPF user control with no logic of its own; its constructor only loads the
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.repository.client;


namespace com.ibm.team.process.ui.usercontrols
{
    /// <summary>
    /// Interaction logic for ServerInformationPage.xaml
    /// </summary>
    public partial class ServerInformationPage : UserControl
    {
        public ServerInformationPage()
        {
            InitializeComponent();
        }
    }
}
