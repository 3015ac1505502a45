using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using com.ibm.team.foundation.preference.data;
using com.ibm.team.foundation.preference.resources;
using com.ibm.team.foundation.preference.ui;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.foundation.preference.pages {
    /// <summary>
    /// The option page which is captured by package VS framework (as an implementaion
    /// of IDialogPage)
    /// Each custom option page must extend this abstract class
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public abstract class TeamConcertOptionPage : DialogPage {
        private readonly Type userControlType;
        private OptionPageUserControl userControl;

        /// <summary>
        /// ctor which takes in the corresponding option page UI type
        /// </summary>
        /// <param name="userControlType">the type of corresponding UI for this option page</param>
        protected TeamConcertOptionPage(Type userControlType) {
            this.userControlType = userControlType;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected override IWin32Window Window {
            get {
                // userControlType must derive from OptionPageUserControl and have a public
                // parameterless constructor. A new control is built on every get, and the field
                // keeps the latest one for OnApply.
                userControl = (Activator.CreateInstance(userControlType)) as OptionPageUserControl;
                // The page is handed over before hosting so the control can read the page's values
                // when it opens.
                userControl.SetOptionPage(this);

                // ElementHost wraps the WPF control so the Windows Forms based dialog page can
                // show it. Dock Fill sizes it to the page.
                ElementHost elementHost = new ElementHost();
                elementHost.Child = userControl;
                elementHost.Location = new System.Drawing.Point(0,0);
                elementHost.Dock = System.Windows.Forms.DockStyle.Fill;

                return elementHost;
            }
        }

        protected override void OnApply(PageApplyEventArgs e) {
            // Only an explicit Apply saves. userControl is null if the page was never shown.
            if (userControl != null && e.ApplyBehavior == ApplyKind.Apply) {
                bool savingResult = userControl.OnSave();
                if (!savingResult) {
                    // CancelNoNavigate keeps the dialog open on this page. Returning early skips
                    // base.OnApply, so nothing is stored.
                    e.ApplyBehavior = ApplyKind.CancelNoNavigate;
                    return;
                }
            }

            base.OnApply(e);
        }
    }

    /// <summary>
    /// Browser choice page shown through WebBrowserOptionUI. DialogPage stores the public
    /// UseExternalBrowser property.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
    [System.Runtime.InteropServices.Guid("BF53BB5E-19B7-4e55-A9E7-A67E5FB46B0B")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class WebBrowserOptionPage : TeamConcertOptionPage
    {
       /// <summary>
       /// Defaults to false, so the internal browser is used until changed.
       /// </summary>
       private bool useExternalBrowserOption;
      public WebBrowserOptionPage():base(typeof(WebBrowserOptionUI))
      {
        // Preferences reads the browser choice from the page it is handed.
        Preferences.Instance.SetWebBrowserOptionPage(this);
      }

      /// <summary>
      /// set the internal and external Browser option value
      /// </summary>
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      public bool UseExternalBrowser
      {
         get { return useExternalBrowserOption; }
         set { useExternalBrowserOption = value; }
      }
    }
}
