using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Editor;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Globalization;

using System.ComponentModel.Design;

using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using com.ibm.team.scm.common;

namespace com.ibm.team.foundation.annotation
{
    /// <summary>
    /// This is the main package which is loaded in the VS IDE when extension is used.
    /// Define the information about the package for VS Registration, Define services.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideAutoLoad("ADFC4E64-0397-11D1-9F4E-00A0C911004F")]
    [ProvideAutoLoad("adfc4e62-0397-11d1-9f4e-00a0c911004f")]
    [ProvideAutoLoad("adfc4e61-0397-11d1-9f4e-00a0c911004f")]

    [Guid("e9e257ab-a25b-4119-92a4-71d449f6bb3b")]
    public sealed class TextMarkerPackage : Package, IVsShellPropertyEvents
    {
        #region package Implementation
        private uint cookie;
        public static TextMarkerPackage Instance;

        public TextMarkerPackage() : base()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }
        #endregion
        /////////////////////////////////////////////////////////////////////////////

        #region Package Members

        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            base.Initialize();
            // Exposed statically so helpers can reach the package without a service lookup.
            Instance = this;
            IVsShell shell = GetService(typeof(SVsShell)) as IVsShell;
            if (null != shell)
            {
                // The annotation service is registered once the shell has left the zombie
                // state, here or via OnShellPropertyChange.
                object zombie;
                if (ErrorHandler.Succeeded(shell.GetProperty((int)__VSSPROPID.VSSPROPID_Zombie, out zombie)) && zombie is bool && !(bool)zombie)
                {
                    ((IServiceContainer)this).AddService(typeof(IAnnotationServiceProvider), CreateService, true);
                }
                else
                {
                    ErrorHandler.ThrowOnFailure(shell.AdviseShellPropertyChanges(this, out cookie));
                }
            }


        }

        private object CreateService(IServiceContainer container, Type serviceType)
        {
            // The service is created only for requests through this package's own container.
            if (container != this)
            {
                return null;
            }

            if (typeof(IAnnotationServiceProvider) == serviceType)
            {
                return new handler.FileAnnotator();
            }

            return null;
        }
        #endregion

        public int OnShellPropertyChange(int propid, object var)
        {
            // when zombied state changes to false, register the service
            if ((int)__VSSPROPID.VSSPROPID_Zombie == propid && !(bool)var)
            {
                /*
                 * Register a callback for services so that the outermost class can be invoked
                 * by core implementation.
                 */
                ((IServiceContainer)this).AddService(typeof(IAnnotationServiceProvider), CreateService, true);

                // get the SVsShell service
                IVsShell shell = GetService(typeof(SVsShell)) as IVsShell;
                
                if (null != shell)
                {
                    // Stops listening once registration is done, so the service is added only
                    // once.
                    ErrorHandler.ThrowOnFailure(shell.UnadviseShellPropertyChanges(this.cookie));
                }

                // clear the cookie
                this.cookie = 0;
            }           

            return VSConstants.S_OK;
        }

    }
}
