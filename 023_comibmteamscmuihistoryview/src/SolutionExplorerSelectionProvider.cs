/*
 * Turns the current Visual Studio selection, read from the shell's selection monitor, into one
 * resource name. With no hierarchy it returns the solution file, for a project root the project
 * file, and otherwise the item's canonical name. It returns null when several items or none are
 * selected, or when the hierarchy pointer cannot be used as an IVsHierarchy. COM pointers handed
 * out by the selection call are released in the finally block whatever path is taken.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui.historyview {
    public class SolutionExplorerSelectionProvider {
        private readonly IScmFunctions functions;

        public SolutionExplorerSelectionProvider(IScmFunctions functions)
        {
            this.functions = functions;
        }

		public String GetSelectedResourceName()
        {
            IVsHierarchy hierarchy = null;
            uint itemId = VSConstants.VSITEMID_NIL;
            IntPtr hierarchyPointer = IntPtr.Zero, selectionContainerPointer = IntPtr.Zero;

            IVsMonitorSelection monitorSelection = (IVsMonitorSelection)Package.GetGlobalService(typeof(SVsShellMonitorSelection));

            try
            {
                // A failing HRESULT throws here; the finally block still releases any pointer
                // already set.
                ErrorHandler.ThrowOnFailure(monitorSelection.GetCurrentSelection(out hierarchyPointer, out itemId, out IVsMultiItemSelect multiItemSelect, out selectionContainerPointer));

                // VSITEMID_SELECTION marks a multi-item selection and VSITEMID_NIL an empty one;
                // neither maps to a single name.
                if (itemId == VSConstants.VSITEMID_SELECTION ||
                    itemId == VSConstants.VSITEMID_NIL)
                {
                    return null;
                }
                // A single item with no hierarchy pointer is resolved to the solution file through
                // the injected functions.
                if (hierarchyPointer == IntPtr.Zero)
                {
                    return functions.GetSolutionFileName();
                }
                else
                {
                    // If the object does not implement IVsHierarchy, the result is null and the
                    // method falls through to the final return null.
                    hierarchy = Marshal.GetTypedObjectForIUnknown(hierarchyPointer, typeof(IVsHierarchy)) as IVsHierarchy;

                    if (hierarchy != null)
                    {
                        if (itemId == VSConstants.VSITEMID_ROOT)
                        {
                            return functions.GetProjectFileName(hierarchy);
                        }
                        else
                        {
                            hierarchy.GetCanonicalName(itemId, out string resourceName);
							return resourceName;
                        }
                    }
				}
            }
            finally
            {
                // GetCurrentSelection hands back AddRef'd pointers, so each non-zero one needs a
                // matching Release.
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
