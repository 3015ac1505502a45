/*
 * Turns the single item selected in the Visual Studio shell into a file name, first through the
 * selection monitor service and then through the item's hierarchy. A selection with no hierarchy
 * gives the solution file, a project root gives its project file, and any other item gives its
 * canonical name. A multi-item or empty selection gives null. The COM pointers the shell hands
 * back are released on every path out.
 */
using System;
using System.Runtime.InteropServices;
using com.ibm.team.filesystem.client;
using com.ibm.team.scm.common;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace com.ibm.team.scm.ui.historyview
{
    public class SolutionExplorerSelectionProvider
    {
        private readonly IScmFunctions functions;

        public SolutionExplorerSelectionProvider(IScmFunctions functions)
        {
            this.functions = functions;
        }
        public string GetSelectedResourceName()
        {
            IntPtr hierarchyPointer = IntPtr.Zero;
            IntPtr selectionContainerPointer = IntPtr.Zero;

            IVsMonitorSelection monitorSelection =
                    (IVsMonitorSelection)Package.GetGlobalService(
                    typeof(SVsShellMonitorSelection));

            try
            {
                uint itemid;
                IVsMultiItemSelect multiItemSelect;
                ErrorHandler.ThrowOnFailure(monitorSelection.GetCurrentSelection(out hierarchyPointer,
                    out itemid,
                    out multiItemSelect,
                    out selectionContainerPointer));

                // VSITEMID_SELECTION means several items are selected and VSITEMID_NIL means none
                // is, so both fall through to the null result at the end.
                if (itemid != VSConstants.VSITEMID_SELECTION && itemid != VSConstants.VSITEMID_NIL)
                {
                    // A single selected item with no hierarchy pointer is treated as the solution
                    // node itself.
                    if (hierarchyPointer == IntPtr.Zero)
                    {
                        return functions.GetSolutionFileName();
                    }
                    else
                    {
                        IVsHierarchy hierarchy = Marshal.GetTypedObjectForIUnknown(
                            hierarchyPointer,
                            typeof(IVsHierarchy)) as IVsHierarchy;
                        if (hierarchy != null)
                        {
                            if (itemid == VSConstants.VSITEMID_ROOT)
                            {
                                return functions.GetProjectFileName(hierarchy);
                            }
                            else
                            {
                                string fName;
                                // fName is returned as the hierarchy wrote it; the handler that
                                // calls this treats a name ending in a backslash as a folder.
                                hierarchy.GetCanonicalName(itemid, out fName);
                                return fName;
                            }
                        }
                    }
                }
            }
            finally
            {
                // GetCurrentSelection hands back referenced COM pointers, so each non-zero one is
                // released here, also after the returns above have run, to keep the reference from
                // leaking.
                if (hierarchyPointer != IntPtr.Zero)
                {
                    Marshal.Release(hierarchyPointer);
                }
                if (selectionContainerPointer != IntPtr.Zero)
                {
                    Marshal.Release(selectionContainerPointer);
                }
            }
            return null;
        }
    }
}
