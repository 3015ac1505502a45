using com.ibm.team.foundation.preference.pages;

namespace com.ibm.team.foundation.preference.data
{
    /// <summary>
    /// This class provides access to underlying option pages (IDialogPage implementation)
    /// such that a common gateway is provided to the end users to access such data pages
    /// </summary>
  public class Preferences
  {
    /// <summary>
    /// Created eagerly. The browser setting reads false until SetWebBrowserOptionPage registers a
    /// page.
    /// </summary>
    private static readonly Preferences instance = new Preferences();
    private WebBrowserOptionPage webBrowserOptionPage;
    internal bool useExternalBrowser;
    /// <summary>
    /// Alerts are on by default.
    /// </summary>
    private bool enableNotification = true;

    private Preferences(){}
    public void SetWebBrowserOptionPage(WebBrowserOptionPage page)
    {
      this.webBrowserOptionPage = page;
    }

    public static Preferences Instance
    {
      get { return instance; }
    }

    public bool UseExternalBrowser
    {
      // Read live from the page each time, so it reflects the last applied value. It is false when
      // no page is set.
      get { return webBrowserOptionPage != null && webBrowserOptionPage.UseExternalBrowser; }
    }

      public bool EnableNotification {
          get { return enableNotification; }
          set { enableNotification = value; }
      }
  }
}
