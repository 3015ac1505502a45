/*
 * Registers an annotation service with Visual Studio once the shell has finished starting up.
 * Initialize stores the package in the static Instance and subscribes to shell property events. If
 * the shell is already out of the zombie state, Initialize runs the handler at once instead of
 * waiting for an event. The handler adds an IAnnotationServiceProvider entry backed by the
 * CreateService callback, then unsubscribes using the stored cookie. CreateService builds a new
 * FileAnnotator only when this package's own container asks for that service type.
 */
namespace com.ibm.team.foundation.ui.annotation
{
    using System;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using com.ibm.team.RTC.NET.diagnostic;
    using handler;
    using marker;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.Text;

    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of
    /// the IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    /// </summary>
    [ProvideAutoLoad("adfc4e61-0397-11d1-9f4e-00a0c911004f")]
    [Guid("e9e257ab-a25b-4119-92a4-71d449f6bb3b")]
    [ProvideAutoLoad("adfc4e62-0397-11d1-9f4e-00a0c911004f")]
    [ProvideAutoLoad("ADFC4E64-0397-11D1-9F4E-00A0C911004F")]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    public sealed class TextMarkerPackage : Package, IVsShellPropertyEvents
    {
        /// <summary>
        /// Set during Initialize, so it stays null until the shell has sited and initialized the
        /// package.
        /// </summary>
        public static TextMarkerPackage Instance;
        /// <summary>
        /// Subscription cookie returned by AdviseShellPropertyChanges; it is needed to unsubscribe
        /// and is reset to 0 once that has happened.
        /// </summary>
        private uint cookie = 0;

        #region Constructors
        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require
        /// any Visual Studio service because at this point the package object is created but
        /// not sited yet inside Visual Studio environment. The place to do all initialization is
        /// the Initialize method.</summary>
        public TextMarkerPackage()
        {
            RTCTrace.Msg(TraceLevel.Info, string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }

        #endregion

        #region Initialization
        /// <summary>
        /// The function called when your package is initialized.
        /// This function is automatically called by the environment at initialization. 
        /// In this place the function is only used to subscribe to the shell property events.</summary>
        protected override void Initialize()
        {
            RTCTrace.Msg(TraceLevel.Info, string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            // The base call comes first because it sets up the package services that the
            // GetService call below relies on.
            base.Initialize();
            TextMarkerPackage.Instance = this;

            // Set up listener for ShellPropertyEvents. We want to know when the shell has left zombie mode
            // so that we are able to register the annotation service
            IVsShell shellService = this.GetService(typeof(SVsShell)) as IVsShell;

            if (shellService != null)
            {
                // Subscribing before reading the zombie property means a transition after this
                // point still arrives as an event.
                ErrorHandler.ThrowOnFailure(shellService.AdviseShellPropertyChanges(this, out this.cookie));

                object zombie;
                // The property may already be false when the package loads late, and then no
                // change event will fire, so the handler is called directly. A failed read or a
                // non-bool value leaves registration to the event.
                if (ErrorHandler.Succeeded(shellService.GetProperty((int)__VSSPROPID.VSSPROPID_Zombie, out zombie)) && zombie is bool && false == (bool)zombie)
                {
                    this.OnShellPropertyChange((int)__VSSPROPID.VSSPROPID_Zombie, false);
                }
            }
        }

        private object CreateService(IServiceContainer container, Type serviceType)
        {
            // The callback answers only for this package's own container; a request coming through
            // any other container yields null.
            if (container != this)
            {
                return null;
            }

            // Any service type other than IAnnotationServiceProvider falls through to the null
            // return below.
            if (typeof(IAnnotationServiceProvider) == serviceType)
            {
                return new FileAnnotator();
            }


            return null;
        }
        #endregion

        #region IVsShellPropertyEvents
        /// <summary>
        /// Handles changes in shell properties. When the shell leaves the zombie state
        /// (Visual Studio has finished starting up), the annotation service is registered
        /// and the listener for shell property changes is removed.
        /// </summary>
        /// <param name="propid">ID of the changing property.</param>
        /// <param name="var">New value of the property.</param>
        /// <returns>
        /// Always S_OK.
        /// </returns>
        public int OnShellPropertyChange(int propid, object var)
        {
            // Only the switch to non-zombie triggers registration; other property changes are
            // ignored but still acknowledged with S_OK. The true argument to AddService promotes
            // the service, so it is offered beyond this package's own container.
            if ((int)__VSSPROPID.VSSPROPID_Zombie == propid && false == (bool)var)
            {
                ((IServiceContainer)this).AddService(typeof(IAnnotationServiceProvider), this.CreateService, true);
                IVsShell shellService = this.GetService(typeof(SVsShell)) as IVsShell;

                if (shellService != null)
                {
                    // After this the package receives no further shell property events, so
                    // registration happens once per subscription.
                    ErrorHandler.ThrowOnFailure(shellService.UnadviseShellPropertyChanges(this.cookie));
                }

                // Zeroing the cookie marks that no subscription is active.
                this.cookie = 0;
            }

            return VSConstants.S_OK;
        }

        #endregion

    }
}
