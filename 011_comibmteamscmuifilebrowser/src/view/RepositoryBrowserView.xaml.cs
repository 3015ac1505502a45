/*
 * WPF control behind the browser tool window. Grid row 0 holds a toolbar and row 1 holds whichever
 * page is active. The pages are created once and swapped by key through SetActiveViewPage, which
 * raises ActivePageChanged so WPF re-queries command enablement. LoadContents fills the list page
 * and shows it for new input, or shows the initial page for null. Document-open and label requests
 * go to the hosting pane through events.
 */
using Microsoft.VisualStudio.Shell;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace com.ibm.team.scm.ui.filebrowser.view
{
    /// <summary>
    /// Interaction logic for RepositoryBrowserView.xaml
    /// </summary>
    public partial class RepositoryBrowserView : UserControl
    {
        readonly RepositoryBrowserToolBarPage toolBarPage;
        readonly FileBrowserInitialPage initialPage;
        readonly FileBrowserInProgressPage inProgressPage;
        readonly FileBrowserListViewPage listViewPage;
        UserControl activeViewPage;
        string activeViewPageId;

        public event EventHandler ActivePageChanged;

        /// <summary>
        /// Static, so one flag is shared by every browser view in the process.
        /// </summary>
        static bool _isOperationRunning = false;

        public ParmsRepositoryFileBrowser CurrentInput
        {
            get
            {
                return currentInput;
            }
        }

        private ParmsRepositoryFileBrowser currentInput;
        TextBlock message = new TextBlock();

        public RepositoryBrowserView()
        {
            this.InitializeComponent();

            // Each page receives this view, so pages can reach its input and switch pages.
            toolBarPage = new RepositoryBrowserToolBarPage(this);
            initialPage = new FileBrowserInitialPage(this);
            listViewPage = new FileBrowserListViewPage(this);
            inProgressPage = new FileBrowserInProgressPage(this);

            this.AddBindings();

            this.fileBrowserViewGrid.Children.Add(toolBarPage);
            Grid.SetRow(toolBarPage, 0);

            // Runs before the requery handler below is attached, so this first switch triggers no
            // command requery.
            this.SetActiveViewPage(FileBrowserPageRegistry.INITIAL_PAGE);

            this.ActivePageChanged += delegate(object e, EventArgs h)
            {
                CommandManager.InvalidateRequerySuggested();
            };
        }

        private void AddBindings()
        {
            //Nothing to do now
        }

        public ToolWindowPane ParentToolWindowPane { get; set; }

        public UserControl GetActiveViewPage()
        {
            return activeViewPage;
        }

        public string GetActiveViewPageId()
        {
            return activeViewPageId;
        }

        public bool IsResultListActive()
        {
            return activeViewPage == listViewPage;
        }

        public void SetActiveViewPage(string pageId)
        {
            // Removing the previous page keeps only one page in row 1.
            if (activeViewPage != null)
            {
                fileBrowserViewGrid.Children.Remove(activeViewPage);
            }

            switch (pageId)
            {
                case FileBrowserPageRegistry.LIST_VIEW_PAGE:
                    activeViewPage = listViewPage;
                    break;
                case FileBrowserPageRegistry.IN_PROGRESS_PAGE:
                    activeViewPage = inProgressPage;
                    break;
                default:
                    activeViewPage = initialPage;
                    break;
            }
            // The key is stored as given; an unknown key such as "x" is stored even though the
            // initial page is shown.
            activeViewPageId = pageId;

            fileBrowserViewGrid.Children.Add(activeViewPage);
            Grid.SetRow(activeViewPage, 1);

            if (ActivePageChanged != null)
            {
                ActivePageChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// For handling the filters link.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void link_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// For non-null input the list page loads before currentInput is updated, so CurrentInput
        /// still returns the previous input during LoadResult. Null input shows the initial page
        /// and clears currentInput.
        /// </summary>
        public void LoadContents(ParmsRepositoryFileBrowser newInput)
        {
            if (newInput == null)
            {
                SetActiveViewPage(FileBrowserPageRegistry.INITIAL_PAGE);
            }
            else
            {
                listViewPage.LoadResult(newInput);
            }

            currentInput = newInput;
            if (newInput != null)
            {
                SetActiveViewPage(FileBrowserPageRegistry.LIST_VIEW_PAGE);
            }

        }

        private string labelContent = null;
        /// <summary>
        /// Setting this raises nothing; SetLabelContent must be called afterwards to update the
        /// pane caption.
        /// </summary>
        public string LabelContent
        {
            get
            {
                return labelContent;
            }
            set
            {
                this.labelContent = value;
            }
        }

        public event EventHandler<DocumentArgs> DocumentOpened;
        public void OpenDocument(string fileName)
        {
            if (DocumentOpened != null)
            {
                DocumentOpened(this, new DocumentArgs(fileName));
            }
        }

        public event EventHandler<LabelContentArgs> LabelContentSet;
        public void SetLabelContent()
        {
            // A null label is sent as an empty string, which the pane turns into the bare caption.
            SetLabelContent(labelContent ?? "");
        }

        private void SetLabelContent(string labelContent)
        {
            if (LabelContentSet != null)
            {
                LabelContentSet(this, new LabelContentArgs(labelContent ));
            }
        }

        /// <summary>
        /// Write-only; the value is read back only through IsSafeToSwitch.
        /// </summary>
        public static bool IsOperationRunning
        {
            set
            {
                _isOperationRunning = value;
            }
        }

        // test operation running to determine if the view switch can be done
        public static Boolean IsSafeToSwitch()
        {
            // Returns false while any view has flagged an operation as running.
            return !_isOperationRunning;
        }        
    }

    /// <summary>
    /// Carries the file name for DocumentOpened; it is set once in the constructor and read only.
    /// </summary>
    public class DocumentArgs : EventArgs
    {
        public DocumentArgs(string fileName)
        {
            this.fileName = fileName;
        }
        private string fileName;
        public string FileName
        {
            get
            {
                return fileName;
            }
        }
    }
    /// <summary>
    /// Carries the caption suffix for LabelContentSet; it is never null when sent through
    /// SetLabelContent().
    /// </summary>
    public class LabelContentArgs : EventArgs
    {
        public LabelContentArgs(string message)
        {
            this.message = message;
        }
        private string message;
        public string Message
        {
            get
            {
                return message;
            }
        }
    }
}
