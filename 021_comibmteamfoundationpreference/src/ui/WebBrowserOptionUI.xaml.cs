/*
 * Lets the user pick the internal or external web browser for the WebBrowserOptionPage it is bound
 * to. SetOptionPage must run before the Initialized handlers, InitializeUIOnOpen or OnSave, since
 * each dereferences that page; a page of another type leaves it null. Checkbox changes go to a
 * pending field that OnSave copies onto the page, where Preferences.UseExternalBrowser reads it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.preference.pages;

namespace com.ibm.team.foundation.preference.ui
{
      public partial class WebBrowserOptionUI : OptionPageUserControl
      {
      private WebBrowserOptionPage webBrowserOptionPage;
      private bool useExternalBrowser;

        public WebBrowserOptionUI()
        {
          InitializeComponent();
          internalWebBrowser.Initialized += new System.EventHandler(browserOptionInternalWebBrowser_Initialized);
          externalWebBrowser.Initialized += new System.EventHandler(browserOptionExternalWebBrowser_Initialized);
        }

        private void browserOptionExternalWebBrowser_Initialized(object sender, System.EventArgs e)
        {
           externalWebBrowser.IsChecked = webBrowserOptionPage.UseExternalBrowser;
        }

        private void browserOptionInternalWebBrowser_Initialized(object sender, System.EventArgs e)
        {
           internalWebBrowser.IsChecked = !webBrowserOptionPage.UseExternalBrowser;
        }

        public override void InitializeUIOnOpen() {
           useExternalBrowser = webBrowserOptionPage.UseExternalBrowser;
           internalWebBrowser.IsChecked = !useExternalBrowser;
           externalWebBrowser.IsChecked = useExternalBrowser;
        }

        public override void  SetOptionPage(TeamConcertOptionPage optionPage) {
          webBrowserOptionPage = optionPage as WebBrowserOptionPage;
        }

        public override bool OnSave() {
           webBrowserOptionPage.UseExternalBrowser = useExternalBrowser;
           return true;
        }
        /// <summary>
        /// A null check state counts as false, which chooses the internal browser; this handler
        /// never reads the internal box's own state.
        /// </summary>
        private void WebBrowserOption_Checked(object sender, RoutedEventArgs e) {
           this.useExternalBrowser = externalWebBrowser.IsChecked ?? false;
        }
    }
}
