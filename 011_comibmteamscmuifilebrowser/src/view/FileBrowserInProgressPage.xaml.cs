/*
 * Code-behind for the page shown while the browser is busy; it only builds its XAML content and
 * ignores the view passed in.
 */
using System.Windows.Controls;

namespace com.ibm.team.scm.ui.filebrowser.view
{
    /// <summary>
    /// Interaction logic for FileBrowserInProgressPage.xaml
    /// </summary>
    public partial class FileBrowserInProgressPage : UserControl
    {
        public FileBrowserInProgressPage(RepositoryBrowserView input)
        {
            InitializeComponent();
        }
    }
}
