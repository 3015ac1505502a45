using com.ibm.team.foundation.ui.editors.resources;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace com.ibm.team.foundation.ui.editors
{
    /// <summary>
    /// This is factory class for my editor.This instantiate actual editor.
    /// Factory class is used by the VisualStudio to create editor for a particular file extension.
    /// </summary>
    [Guid("017fc19a-2606-4c8f-8f51-1340396be746")]
    public sealed class RtcEditorFactory : IVsEditorFactory, System.IDisposable
    {
        /// <summary>
        /// Must match the Guid attribute on this class; the pane reports it as its class id and it
        /// is used as the command UI guid.
        /// </summary>
        public static string guidString = "017fc19a-2606-4c8f-8f51-1340396be746";

        /// <summary>
        /// Our package this factory will be associated with. Allows us to retrieve services
        /// provided by VisualStudio.
        /// </summary>
        private ServiceProvider vsServiceProvider;

        /// <summary>
        /// Default constructor
        /// </summary>
        public RtcEditorFactory()
        {
            RTCTrace.Msg(TraceLevel.Info, string.Format(CultureInfo.CurrentCulture, "Entering {0} constructor", ToString()));
        }

        /// <summary>
        /// Implementation of IDispose
        ///
        /// Release the ServiceProvider if created in SetSite
        /// </summary>
        public void Dispose()
        {
            if (vsServiceProvider != null)
            {
                vsServiceProvider.Dispose();
            }
        }

        #region IVsEditorFactory Members

        /// <summary>
        /// This method is called by the VisualStudio to create an editor object.
        /// </summary>
        /// <param name="grfCreateDoc">Defines options controlling creation of the document</param>
        /// <param name="pszMkDocument">File path (relative) to the document that we will be creating an editor object for</param>
        /// <param name="pszPhysicalView">HKL view type of the editor object to be created</param>
        /// <param name="pvHier">IVsHierarchy for the editor object</param>
        /// <param name="itemid">Handle to the document</param>
        /// <param name="punkDocDataExisting">provides an existing DocData object from which to create a new view. This is used in situations where the DocData already exists; when you implement multiple views for a single DocData.  NULL inicates that the DocData object is to be created </param>
        /// <param name="ppunkDocView">Pointer to the IUnknown interface for the DocView object</param>
        /// <param name="ppunkDocData">Pointer to the IUnknown interface for the DocData object</param>
        /// <param name="pbstrEditorCaption">Caption mentioned by the editor for the doc window tab</param>
        /// <param name="pguidCmdUI">Guid object</param>
        /// <param name="pgrfCDW">Flag indicates visibility of the document window.</param>
        /// <returns>HRESULT</returns>
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public int CreateEditorInstance(uint grfCreateDoc, string pszMkDocument, string pszPhysicalView, IVsHierarchy pvHier,
                                                          uint itemid, System.IntPtr punkDocDataExisting, out System.IntPtr ppunkDocView,
                                                     out System.IntPtr ppunkDocData, out string pbstrEditorCaption, out System.Guid pguidCmdUI, out int pgrfCDW)
        {
            // Every out parameter is assigned before any return, as the COM contract requires,
            // including the early E_INVALIDARG path.
            RTCTrace.Msg(TraceLevel.Info, string.Format(CultureInfo.CurrentCulture, "Entering {0} CreateEditorInstace()", ToString()));

            ppunkDocView = System.IntPtr.Zero;
            ppunkDocData = System.IntPtr.Zero;
            pguidCmdUI = new System.Guid(RtcEditorFactory.guidString);
            pgrfCDW = 0;

            pbstrEditorCaption = null; // use the default

            // Validate inputs
            if ((grfCreateDoc & (VSConstants.CEF_OPENFILE | VSConstants.CEF_SILENT)) == 0)
            {
                // Refuses any request that carries neither the open-file nor the silent flag.
                return VSConstants.E_INVALIDARG;
            }

            // An existing doc data is not reused: in that case no view is created and S_OK is
            // returned with both pointers zero.
            if (punkDocDataExisting == System.IntPtr.Zero)
            {
                // One pane serves as both document view and document data, so both pointers refer
                // to the same object.
                RtcEditorPane editorPane = new RtcEditorPane();
                ppunkDocView = Marshal.GetIUnknownForObject(editorPane);
                ppunkDocData = Marshal.GetIUnknownForObject(editorPane);
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// This method should be called by the VisualStudio to create the correct View type for the
        /// indicated file type and logical view.
        /// </summary>
        /// <param name="rguidLogicalView">Guid indicating the logical view</param>
        /// <param name="pbstrPhysicalView">Returns a BSTR indicating the actual (physical) view</param>
        /// <returns>HRESULT</returns>
        public int MapLogicalView(ref System.Guid rguidLogicalView, out string pbstrPhysicalView)
        {
            pbstrPhysicalView = null;

            // Validate inputs
            if (VSConstants.LOGVIEWID_Primary == rguidLogicalView)
            {
                // Primary with no partial name is fine
                return VSConstants.S_OK;
            }

            // E_NOTIMPL must be returned for any unrecognized rguidLogicalView values
            return VSConstants.E_NOTIMPL;
        }

        #endregion IVsEditorFactory Members

        #region IVsEditorFactory55 Members

        /// <summary>
        /// This function is called by the editor to close all related open windows.
        /// </summary>
        /// <returns>HRESULT</returns>
        public int Close()
        {
            return VSConstants.S_OK;
        }

        #endregion IVsEditorFactory55 Members

        #region IVsEditorFactory Members

        /// <summary>
        /// Wraps the site's provider so GetService can resolve shell services; Dispose releases it.
        /// GetService before SetSite would throw on the null provider.
        /// </summary>
        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            vsServiceProvider = new ServiceProvider(psp);
            return 0;
        }

        public object GetService(System.Type serviceType)
        {
            return vsServiceProvider.GetService(serviceType);
        }

        #endregion IVsEditorFactory Members
    }
}
