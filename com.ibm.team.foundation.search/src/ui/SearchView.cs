using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.search.data;
using com.ibm.team.foundation.search.resources;

namespace com.ibm.team.foundation.search.ui
{
    /// <summary>
    /// The search results view: a caption over the active result page. A search hands it a new
    /// result page (SetActivePage) and then its input (ShowResults); the page computes and lists
    /// the results. Until then, and after a search that finds nothing or fails, the view shows a
    /// message instead (the initial page).
    /// </summary>
    public class SearchView : UserControl
    {
        private readonly Label captionLabel;
        private readonly ContentControl pageHost;
        private SearchResultUserControl activePage;

        public SearchView()
        {
            captionLabel = new Label();
            pageHost = new ContentControl();
            DockPanel.SetDock(captionLabel, Dock.Top);
            DockPanel panel = new DockPanel();
            panel.Children.Add(captionLabel);
            panel.Children.Add(pageHost);
            Content = panel;
            SetInitialPage();
        }

        /// <summary>
        /// Shows the given result page in place of the one shown before, which is disposed. The
        /// caption is cleared until the page sets its own.
        /// </summary>
        public void SetActivePage(SearchResultUserControl page)
        {
            if (activePage != null && activePage != page)
            {
                activePage.Dispose();
            }
            activePage = page;
            pageHost.Content = page;
            captionLabel.Content = null;
        }

        /// <summary>
        /// Gives the input to the active page, which computes the results and lists them. Without
        /// an active page there is nowhere to show them, and nothing is done.
        /// </summary>
        public void ShowResults(ISearchInput input)
        {
            if (activePage != null)
            {
                activePage.LoadResults(input);
            }
        }

        /// <summary>
        /// Shows the initial page with the default message.
        /// </summary>
        public void SetInitialPage()
        {
            SetInitialPage(SearchResultsViewResources.NoSearchResults);
        }

        /// <summary>
        /// Shows the given message in place of the result page, which is disposed. The caption
        /// stays.
        /// </summary>
        public void SetInitialPage(String message)
        {
            if (activePage != null)
            {
                activePage.Dispose();
                activePage = null;
            }
            TextBlock text = new TextBlock();
            text.Text = message;
            text.TextWrapping = TextWrapping.Wrap;
            text.Margin = new Thickness(5);
            pageHost.Content = text;
        }

        /// <summary>
        /// Sets the caption shown over the results, such as the kind of search.
        /// </summary>
        public void SetLabelContent(String content)
        {
            captionLabel.Content = content;
        }
    }
}
