using System.Runtime.InteropServices;
using System.Windows.Forms.Integration;
using com.ibm.team.foundation.search.resources;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.foundation.search.ui
{
    /// <summary>
    /// The tool window that holds the search view. The package that provides ISearchViewProvider
    /// registers it, finds or creates it, shows it and hands out its SearchView.
    /// </summary>
    [Guid("6C1A3D52-0E8B-4F7A-9B1D-3F2E8A5C7D41")]
    public class SearchViewToolWindow : WpfToolWindowPane
    {
        private ElementHost host;
        private SearchView searchView;

        public SearchViewToolWindow()
            : base(null)
        {
            Caption = SearchResultsViewResources.SearchViewCaption;
        }

        /// <summary>
        /// The view of this window, created with it on first use.
        /// </summary>
        public SearchView SearchView
        {
            get
            {
                GetElementHost();
                return searchView;
            }
        }

        public override System.Windows.Forms.IWin32Window Window
        {
            get
            {
                return GetElementHost();
            }
        }

        private ElementHost GetElementHost()
        {
            if (host == null)
            {
                searchView = new SearchView();
                host = new ElementHost();
                host.Child = searchView;
                host.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            return host;
        }
    }
}
