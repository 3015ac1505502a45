using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace com.ibm.team.process.ui.web
{
    /// <summary>
    /// The package of the process UI: it registers the web UI provider service (SWebUIProvider)
    /// that WebUIUtils and the work item UI open repository pages through, and hosts those pages
    /// in WebUIToolWindow instances.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideToolWindow(typeof(WebUIToolWindow), MultiInstances = true, Transient = true)]
    [ProvideService(typeof(SWebUIProvider))]
    [Guid("0fae0a0f-04c8-46c0-9292-6e850f3015c7")]
    public sealed class ProcessUIPackage : Package, IVisualStudioWebUIProvider
    {
        private readonly List<WebUIToolWindow> webUIToolWindows = new List<WebUIToolWindow>();

        protected override void Initialize()
        {
            base.Initialize();
            ((IServiceContainer)this).AddService(typeof(SWebUIProvider), this, true);
        }

        public void OpenWebURL(String webUrl)
        {
            OpenWebURL(webUrl, null, null);
        }

        /// <summary>
        /// A page with a key reuses the open window that shows that key's page; every other page
        /// opens a new window.
        /// </summary>
        public void OpenWebURL(String webUrl, String title, String key)
        {
            WebUIToolWindow window = null;
            if (!String.IsNullOrEmpty(key))
            {
                window = Array.Find(GetOpenWindows(), w => key.Equals(w.Key));
            }
            if (window == null)
            {
                window = (WebUIToolWindow)FindToolWindow(typeof(WebUIToolWindow), webUIToolWindows.Count, true);
                webUIToolWindows.Add(window);
            }
            window.Title = title;
            window.Key = key;
            window.UpdateElementHost(webUrl);
            ErrorHandler.ThrowOnFailure(((IVsWindowFrame)window.Frame).Show());
        }

        public ToolWindowPane[] GetWebUIToolWindows()
        {
            return GetOpenWindows();
        }

        private WebUIToolWindow[] GetOpenWindows()
        {
            return webUIToolWindows.FindAll(w => !w.IsDisposed).ToArray();
        }
    }
}
