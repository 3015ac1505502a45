using com.ibm.team.foundation.ui.annotation.handler;
using com.ibm.team.foundation.ui.annotation.marker;
using com.ibm.team.foundation.ui.annotation.utils;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.Runtime.InteropServices;

namespace com.ibm.team.foundation.ui.annotation
{
    #region Attributes

    [PackageRegistration(UseManagedResourcesOnly = true)]
    /*
     * According to explanation in "activity.pkgdef", the first 110 is used to sort our package under
     * the "help > product information" hierachy. PkgRes is the resource id of the text string that is
     * used to describe us in the pkg, ShortPkgRes is used to specify a friendly name....
     */
    [InstalledProductRegistration(false, "#110", "#112", "1.0", IconResourceID = 400)]
    //Provide Load key to use it in the activity.pkgdef
    [ProvideLoadKey("Standard", "1.0.0.0", "RTCAnnotation", "IBM", 1)]
    //Provide the ID (GUID) of the last added service (See: Advanced Topics: 25)
    [ProvideService(typeof(IAnnotationServiceProvider))]
    [ProvideService(typeof(TextMarkerService))]
    [ProvideService(typeof(IColorProviderService))]
    //This http://msdn.microsoft.com/library/bb166441.aspx shows how you can host a custom VS package (PkgDef.....)
    [DefaultRegistryRoot(@"Software\Microsoft\VisualStudio\9.0Exp")]

    // ReSharper disable InconsistentNaming
    // NO LINT Guid needed for native package
    [Guid("b249be1a-f6e5-4da1-b55c-da1fe4fa8b30")]
    
    [ProvideCustomMarkerAttribute(
        StringConstants.AnnotationMarkerName,
        112,
        typeof(AnnotationTextMarker),
        typeof(TextMarkerPackage),
        typeof(AnnotationTextMarker))]
    
    #endregion
    public sealed class TextMarkerPackage : Package, IVsShellPropertyEvents
    {
        /// <summary>
        /// Set in Initialize and read by LineDataCache while drawing; it stays null until the shell
        /// initialises the package.
        /// </summary>
        public static TextMarkerPackage Instance;

        public TextMarkerPackage()
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose,
                string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", ToString()));
        }

        uint cookie;        

        protected override void Initialize()
        {
            // Assigned before anything else so that LineDataCache can reach the package's services
            // as soon as drawing starts.
            Instance = this;
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose,
                string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", ToString()));
            base.Initialize();
            
            IVsShell shellService = GetService(typeof(SVsShell)) as IVsShell;
            if (shellService != null)
            {
                // The marker and the services are registered once the shell has left its zombie
                // state (see OnShellPropertyChange). A package loaded after that, when one of its
                // services is first asked for, hears no change, so it registers them now.
                ErrorHandler.ThrowOnFailure(shellService.AdviseShellPropertyChanges(this,out cookie));           
                object zombie;
                if (ErrorHandler.Succeeded(shellService.GetProperty((int)__VSSPROPID.VSSPROPID_Zombie, out zombie)) && !(bool)zombie)
                {
                    OnShellPropertyChange((int)__VSSPROPID.VSSPROPID_Zombie, false);
                }
            }                    
        }

        // This function is called when someone requests a service.
        public new object GetService(Type serviceType)
        {
            return base.GetService(serviceType);
        }
        
        // This function creates the requested service.
        private object CreateService(IServiceContainer container, Type serviceType)
        {            
            if (container != this)
            {
                return null;
            }

            if (typeof(IAnnotationServiceProvider) == serviceType)
            {
                return new FileAnnotator();
            }

            return null;
        }

        // the first parameter contains the property id, the second the new value for the property. "Var" must be cast to Bool.
        public int OnShellPropertyChange(int propid, object var)
        {            
            // Only the zombie property is handled. When it becomes false, the marker type, the
            // marker and colour services and the annotation service are added with promotion, and
            // the subscription is dropped so that registration runs once.
            if (propid == (int)__VSSPROPID.VSSPROPID_Zombie)
            {
                if (!(bool)var)
                {
                    AnnotationTextMarker myMarker = new AnnotationTextMarker();                    
                    ((IServiceContainer)this).AddService(myMarker.GetType(), myMarker, true);
                    ((IServiceContainer)this).AddService(typeof(TextMarkerService), new TextMarkerService(this), true);
                    ((IServiceContainer)this).AddService(typeof(IColorProviderService), new MarkerColorService(), true);
                    ((IServiceContainer)this).AddService(typeof(IAnnotationServiceProvider), CreateService, true);

                    IVsShell shellService = GetService(typeof(SVsShell)) as IVsShell;

                    if (shellService != null)
                    {
                        ErrorHandler.ThrowOnFailure(shellService.UnadviseShellPropertyChanges(cookie));
                    }

                    // Cleared so that the old subscription cookie is not reused after unadvising.
                    cookie = 0;
                }
            }

            return VSConstants.S_OK;
        }
    }
}
