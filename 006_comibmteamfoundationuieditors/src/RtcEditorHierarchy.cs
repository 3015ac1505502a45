/*
 * Gives the shell a name for each open record editor: GetProperty looks up the item id's
 * controller through RtcEditorManager and answers both the caption and the name property with that
 * controller's caption. Every other property, canonical name, nested hierarchy and command query
 * is refused with an error or not-supported code. The site is only stored and handed back, closing
 * is never refused, and GetUIHierarchy returns this same object, so the provider and the hierarchy
 * are one instance.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace com.ibm.team.foundation.ui.editors
{
    /// <summary>
    /// The UI hierarchy that the record editors are opened in: its items are the document ids
    /// that RtcEditorManager gives the edit view controllers, and an item's caption is its
    /// controller's caption. The package that opens editors proffers it as SUIHierarchyProvider.
    /// </summary>
    public sealed class RtcEditorHierarchy : IUIHierarchyProvider, IVsUIHierarchy
    {
        private IServiceProvider site;
        /// <summary>
        /// Counter for AdviseHierarchyEvents: it starts at 0 and is incremented before use, so the
        /// first cookie is 1 and later ones keep rising. UnadviseHierarchyEvents ignores the cookie
        /// it is given.
        /// </summary>
        private uint lastCookie;

        public IVsUIHierarchy GetUIHierarchy()
        {
            return this;
        }

        public int GetProperty(uint itemid, int propid, out object pvar)
        {
            // Out parameters must be set on every path, so pvar is null before the lookup and
            // stays null on the failure return.
            pvar = null;
            RtcEditViewController controller = RtcEditorManager.DefaultInstance.GetControllerById(itemid);
            // An unknown item id (no controller) and any property other than caption or name both
            // give DISP_E_MEMBERNOTFOUND. For example, asking a known editor's item for its icon
            // still fails.
            if (controller == null || (propid != (int)__VSHPROPID.VSHPROPID_Caption && propid != (int)__VSHPROPID.VSHPROPID_Name))
            {
                return VSConstants.DISP_E_MEMBERNOTFOUND;
            }
            pvar = controller.GetCaption();
            return VSConstants.S_OK;
        }

        public int SetSite(IServiceProvider psp)
        {
            site = psp;
            return VSConstants.S_OK;
        }

        public int GetSite(out IServiceProvider ppSP)
        {
            ppSP = site;
            return VSConstants.S_OK;
        }

        public int QueryClose(out int pfCanClose)
        {
            // A value of 1 allows the close; this hierarchy never objects to being closed.
            pfCanClose = 1;
            return VSConstants.S_OK;
        }

        public int Close() { return VSConstants.S_OK; }

        public int AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie)
        {
            // The items change with the editors, not through hierarchy events, so none are sent.
            pdwCookie = ++lastCookie;
            return VSConstants.S_OK;
        }

        public int UnadviseHierarchyEvents(uint dwCookie) { return VSConstants.S_OK; }

        public int GetGuidProperty(uint itemid, int propid, out Guid pguid)
        {
            pguid = Guid.Empty;
            return VSConstants.DISP_E_MEMBERNOTFOUND;
        }

        public int SetGuidProperty(uint itemid, int propid, ref Guid rguid) { return VSConstants.DISP_E_MEMBERNOTFOUND; }

        public int SetProperty(uint itemid, int propid, object var) { return VSConstants.DISP_E_MEMBERNOTFOUND; }

        public int GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out IntPtr ppHierarchyNested, out uint pitemidNested)
        {
            ppHierarchyNested = IntPtr.Zero;
            // VSITEMID_NIL together with E_FAIL reports that no item has a nested hierarchy.
            pitemidNested = VSConstants.VSITEMID_NIL;
            return VSConstants.E_FAIL;
        }

        public int GetCanonicalName(uint itemid, out string pbstrName)
        {
            pbstrName = null;
            return VSConstants.E_NOTIMPL;
        }

        public int ParseCanonicalName(string pszName, out uint pitemid)
        {
            pitemid = VSConstants.VSITEMID_NIL;
            return VSConstants.E_NOTIMPL;
        }

        public int QueryStatusCommand(uint itemid, ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            // OLECMDERR_E_NOTSUPPORTED tells the caller that this hierarchy handles no command for
            // any item.
            return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
        }

        public int ExecCommand(uint itemid, ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
        }

        public int Unused0() { return VSConstants.E_NOTIMPL; }
        public int Unused1() { return VSConstants.E_NOTIMPL; }
        public int Unused2() { return VSConstants.E_NOTIMPL; }
        public int Unused3() { return VSConstants.E_NOTIMPL; }
        public int Unused4() { return VSConstants.E_NOTIMPL; }
    }
}
