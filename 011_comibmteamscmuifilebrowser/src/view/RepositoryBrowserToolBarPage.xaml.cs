/*
 * Backs the repository browser's toolbar: the constructor keeps the owning view and sets the help
 * button's tooltip and icon from ProductHelpUtil, and clicking that button opens the
 * RepositoryBrowserView help page.
 */
using System.Windows.Controls;
using com.ibm.team.scm.ui.filebrowser.handlers;
using System.Windows;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.filebrowser.resources;
using SWPath = System.Windows.Shapes.Path;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.ui.filebrowser;
using com.ibm.team.scm.ui.filebrowser.view;

namespace com.ibm.team.scm.ui.filebrowser.view
{
    /// <summary>
    /// Interaction logic for RepositoryBrowserToolBarPage.xaml
    /// </summary>
    public partial class RepositoryBrowserToolBarPage : UserControl
    {
        private readonly RepositoryBrowserView rfbView;
        
        public RepositoryBrowserToolBarPage(RepositoryBrowserView rfbView)
        {
            this.rfbView = rfbView;
            InitializeComponent();

            // Runs after InitializeComponent, which creates helpButton and helpBtnImage.
            helpButton.ToolTip = ProductHelpUtil.HelpToolTip;
            helpBtnImage.Source = ProductHelpUtil.HelpIcon;

        }

        private void helpButton_Click(object sender, RoutedEventArgs e)
        {
            ProductHelpUtil.ShowRTCHelp(ProductHelpUtil.HelpPage.RepositoryBrowserView);
        }
    }
}
