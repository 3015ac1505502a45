using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using com.ibm.team.foundation.annotation.handler;
using com.ibm.team.scm.common;
using com.ibm.team.foundation.annotation.marker;

namespace com.ibm.team.foundation.annotation
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    /// <remarks>
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF) to do it:
    /// it derives from the Package class that provides the implementation of the 
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    /// </remarks>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration(false, "#110", "#112", "1.0", IconResourceID = 400)] // Info on this package for Help/About
    [ProvideLoadKey("Standard", "1.0.0.0", "RTCAnnotation", "IBM", 1)]
    [ProvideCustomMarker("Annotation marker name",
        112, typeof(AnnotationTextMarker), typeof(TextMarkerPackage), typeof(AnnotationTextMarker))]
    [ProvideAutoLoad(UIContextGuids80.NoSolution)]
	[ProvideAutoLoad(UIContextGuids80.NoSolution)]
	[ProvideService(typeof(IAnnotationServiceProvider))]
	[ProvideAutoLoad(UIContextGuids80.SolutionExists)]
    [Guid("b249be1a-f6e5-4da1-b55c-da1fe4fa8b30")]
	[ProvideAutoLoad(UIContextGuids80.SolutionExists)]
	[DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\9.0Exp")]
	public sealed class TextMarkerPackage : Package, IVsShellPropertyEvents
    {
        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method.
        /// </summary>
        public TextMarkerPackage()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));

		}

        /// <summary>
        /// Set in Initialize, so it stays null until the package is sited. AnnotateFile checks for
        /// that.
        /// </summary>
        public static TextMarkerPackage Instance;

        uint cookie;

        /////////////////////////////////////////////////////////////////////////////
        // Overriden Package Implementation
        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
			// Assigned first, so Instance is available even if later initialization throws.
			Instance = this;
			Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            base.Initialize();

            // Setup a listener for shell property changes
            IVsShell shellService = GetService(typeof(SVsShell)) as IVsShell;
            // The cookie is kept so the subscription can be removed in OnShellPropertyChange.
            if (shellService != null)
            {
                ErrorHandler.ThrowOnFailure(shellService.AdviseShellPropertyChanges(this, out cookie));
                object zombie;
                ErrorHandler.ThrowOnFailure(shellService.GetProperty((int)__VSSPROPID.VSSPROPID_Zombie, out zombie));
                if (zombie is bool && !(bool)zombie)
                    OnShellPropertyChange((int)__VSSPROPID.VSSPROPID_Zombie, false);
            }



		}

        /// <summary>
        /// Package.GetService is protected; this public wrapper lets the other classes query
        /// services through Instance.
        /// </summary>
        public new object GetService(Type serviceType)
        {
            return base.GetService(serviceType);
        }

        #endregion

        #region Service initialization


        /// <summary>
        /// This method creates the annotation service.
        /// </summary>
        /// <param name="container">The ServiceContainer to create the serivce in.</param>
        /// <param name="serviceType">The type of the Service.</param>
        /// <returns>The created service, or null if the serviceType is unknown.</returns>
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            // Answers only requests made on this package's own container.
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

		#endregion
		#region IVsShellPropertyEvents Methods

		// This method gets called when the environment is initialized, marks some objects have to be created
		public int OnShellPropertyChange(int propid, object var)
		{
			// The zombie property turning false means the shell has finished starting. Services
			// are registered at that point, once, because the subscription is removed right
			// afterwards. With promote set to true, both services are added beyond this package,
			// and FileAnnotator is created on first request.
			if ((int)__VSSPROPID.VSSPROPID_Zombie == propid)
			{
				if (!(bool)var)
				{
					AnnotationTextMarker tw = new AnnotationTextMarker();
					((IServiceContainer)this).AddService(tw.GetType(), tw, true);
					((IServiceContainer)this).AddService(typeof(IAnnotationServiceProvider), this.CreateService, true);




					IVsShell shellService = GetService(typeof(SVsShell)) as IVsShell;
					if (shellService != null)
						ErrorHandler.ThrowOnFailure(shellService.UnadviseShellPropertyChanges(cookie));
					// Reset after unadvising so the cookie is not used again.
					cookie = 0;
				}

			}
			return VSConstants.S_OK;
		}
		#endregion


	}
}
