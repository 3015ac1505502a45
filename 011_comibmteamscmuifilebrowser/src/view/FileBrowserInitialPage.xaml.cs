/*
 * Shows the fixed FILE_BROWSER_INITIAL_MESSAGE text in the browserViewMessage block of the page's
 * XAML.
 */
using com.ibm.team.scm.ui.filebrowser.resources;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;

namespace com.ibm.team.scm.ui.filebrowser.view
{
    /// <summary>
    /// Interaction logic for FileBrowserInitialPage.xaml
    /// </summary>
    public partial class FileBrowserInitialPage : UserControl
    {
        public FileBrowserInitialPage(RepositoryBrowserView input)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates browserViewMessage.
            this.SetMessage();
        }

        public void SetMessage()
        {
            // Clearing first keeps repeated calls from stacking copies of the message.
            this.browserViewMessage.Inlines.Clear();

            Run statusMessage = new Run(RepositoryBrowserResources.FILE_BROWSER_INITIAL_MESSAGE);
            this.browserViewMessage.Inlines.Add(statusMessage);
        }
    }
}
