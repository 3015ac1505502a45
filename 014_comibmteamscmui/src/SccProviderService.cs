using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using com.ibm.team.filesystem.changeset.ui;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.ui;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.RTC.NET.diagnostic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace com.ibm.team.scm.ui
{
    /// <summary>
    /// The source control provider service that <see cref="ProvideSourceControlProvider"/> registers
    /// under <c>guidSccProviderService</c>: the IDE makes it the active provider or not, registers the
    /// projects that are bound to it, and asks it for their glyphs. The parts look it up with
    /// <c>GetGlobalService(typeof(SccProviderService))</c> for the views of the package and for the
    /// controlled projects that hold a file.
    /// </summary>
    [Guid("A69D9113-A241-4239-9261-C3923CB03B97")]
    public class SccProviderService : IVsSccProvider, IVsSccManager2, IVsSolutionEvents, IDisposable
    {
        private readonly JazzSccProvider sccProvider;
        private readonly List<IVsSccProject2> controlledProjects = new List<IVsSccProject2>();
        private uint solutionEventsCookie = VSConstants.VSCOOKIE_NIL;
        private bool active;
        private bool solutionClosing;

        /// <summary>
        /// Raised once the open solution has been closed.
        /// </summary>
        public event EventHandler AfterCloseSolution;

        public SccProviderService(JazzSccProvider sccProvider)
        {
            this.sccProvider = sccProvider;
            IVsSolution solution = sccProvider.GetVsService(typeof(SVsSolution)) as IVsSolution;
            if (solution != null)
            {
                solution.AdviseSolutionEvents(this, out solutionEventsCookie);
            }
        }

        /// <summary>
        /// Whether this provider is the IDE's active source control provider.
        /// </summary>
        public bool Active
        {
            get { return active; }
        }

        /// <summary>
        /// True from the moment the solution starts closing until it is closed.
        /// </summary>
        public bool IsSolutionClosing
        {
            get { return solutionClosing; }
        }

        public ChangeSetExplorerView GetChangeSetExplorerView()
        {
            return sccProvider.GetChangeSetExplorerView();
        }

        public PendingChangesControl GetPendingChangesView()
        {
            return sccProvider.GetPendingChangesView();
        }

        public SearchView GetSearchView()
        {
            return sccProvider.GetSearchView();
        }

        /// <summary>
        /// The controlled projects that hold the file, each with the file's item in it; at most
        /// maxCount of them (all of them when maxCount is 0 or less).
        /// </summary>
        public IList<VSITEMSELECTION> GetControlledProjectsContainingFile(string file, int maxCount)
        {
            List<VSITEMSELECTION> result = new List<VSITEMSELECTION>();
            if (String.IsNullOrEmpty(file))
            {
                return result;
            }
            foreach (IVsSccProject2 project in controlledProjects.ToArray())
            {
                IVsProject vsProject = project as IVsProject;
                if (vsProject == null)
                {
                    continue;
                }
                int found;
                uint itemId;
                VSDOCUMENTPRIORITY[] priority = new VSDOCUMENTPRIORITY[1];
                if (vsProject.IsDocumentInProject(file, out found, priority, out itemId) == VSConstants.S_OK && found != 0)
                {
                    VSITEMSELECTION selection = new VSITEMSELECTION();
                    selection.pHier = (IVsHierarchy)project;
                    selection.itemid = itemId;
                    result.Add(selection);
                    if (maxCount > 0 && result.Count >= maxCount)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        internal IList<IVsSccProject2> ControlledProjects
        {
            get { return controlledProjects.AsReadOnly(); }
        }

        /// <summary>
        /// Binds a project to this provider, as when it is added to source control.
        /// </summary>
        internal void AddControlledProject(IVsSccProject2 project)
        {
            if (project != null && !controlledProjects.Contains(project))
            {
                controlledProjects.Add(project);
            }
        }

        /// <summary>
        /// Refreshes the glyphs of every file of the controlled projects.
        /// </summary>
        internal void RefreshGlyphs()
        {
            foreach (IVsSccProject2 project in controlledProjects.ToArray())
            {
                project.SccGlyphChanged(0, null, null, null);
            }
        }

        #region IVsSccProvider

        public int SetActive()
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "The source control provider is now active");
            active = true;
            RefreshGlyphs();
            return VSConstants.S_OK;
        }

        public int SetInactive()
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "The source control provider is now inactive");
            active = false;
            RefreshGlyphs();
            return VSConstants.S_OK;
        }

        public int AnyItemsUnderSourceControl(out int pfResult)
        {
            pfResult = (active && controlledProjects.Count > 0) ? 1 : 0;
            return VSConstants.S_OK;
        }

        #endregion

        #region IVsSccManager2

        public int RegisterSccProject(IVsSccProject2 pscp2Project, string pszSccProjectName, string pszSccAuxPath, string pszSccLocalPath, string pszProvider)
        {
            AddControlledProject(pscp2Project);
            return VSConstants.S_OK;
        }

        public int UnregisterSccProject(IVsSccProject2 pscp2Project)
        {
            controlledProjects.Remove(pscp2Project);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Each file's glyph from its state in the sync cache, as the sandbox explorer's overlays:
        /// an ignored file is excluded, a shared file with a local or outgoing change or a conflict
        /// is checked out, another shared file checked in, and a file that the sandbox does not
        /// share has no glyph.
        /// </summary>
        public int GetSccGlyph(int cFiles, string[] rgpszFullPaths, VsStateIcon[] rgsiGlyphs, uint[] rgdwSccStatus)
        {
            for (int i = 0; i < cFiles; i++)
            {
                SyncCache.SyncInfo info = active ? SyncCache.Instance.GetSyncStatus(rgpszFullPaths[i]) : new SyncCache.SyncInfo();
                bool controlled = !info.Ignored && info.Shared;
                bool changed = controlled && (info.Outgoing || info.Conflict);
                rgsiGlyphs[i] = info.Ignored ? VsStateIcon.STATEICON_EXCLUDEDFROMSCC
                    : changed ? VsStateIcon.STATEICON_CHECKEDOUT
                    : controlled ? VsStateIcon.STATEICON_CHECKEDIN : VsStateIcon.STATEICON_NOSTATEICON;
                if (rgdwSccStatus != null)
                {
                    rgdwSccStatus[i] = (uint)(changed ? __SccStatus.SCC_STATUS_CONTROLLED | __SccStatus.SCC_STATUS_CHECKEDOUT
                        : controlled ? __SccStatus.SCC_STATUS_CONTROLLED : __SccStatus.SCC_STATUS_NOTCONTROLLED);
                }
            }
            return VSConstants.S_OK;
        }

        public int GetSccGlyphFromStatus(uint dwSccStatus, VsStateIcon[] psiGlyph)
        {
            psiGlyph[0] = (dwSccStatus & (uint)__SccStatus.SCC_STATUS_CHECKEDOUT) != 0 ? VsStateIcon.STATEICON_CHECKEDOUT
                : (dwSccStatus & (uint)__SccStatus.SCC_STATUS_CONTROLLED) != 0 ? VsStateIcon.STATEICON_CHECKEDIN : VsStateIcon.STATEICON_NOSTATEICON;
            return VSConstants.S_OK;
        }

        public int IsInstalled(out int pbInstalled)
        {
            pbInstalled = 1;
            return VSConstants.S_OK;
        }

        public int BrowseForProject(out string pbstrDirectory, out int pfOK)
        {
            pbstrDirectory = null;
            pfOK = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int CancelAfterBrowseForProject()
        {
            return VSConstants.E_NOTIMPL;
        }

        #endregion

        #region IVsSolutionEvents

        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            controlledProjects.Remove(pHierarchy as IVsSccProject2);
            return VSConstants.S_OK;
        }

        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            controlledProjects.Remove(pRealHierarchy as IVsSccProject2);
            return VSConstants.S_OK;
        }

        public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        public int OnBeforeCloseSolution(object pUnkReserved)
        {
            solutionClosing = true;
            return VSConstants.S_OK;
        }

        public int OnAfterCloseSolution(object pUnkReserved)
        {
            controlledProjects.Clear();
            solutionClosing = false;
            EventHandler handler = AfterCloseSolution;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            return VSConstants.S_OK;
        }

        #endregion

        public void Dispose()
        {
            if (solutionEventsCookie != VSConstants.VSCOOKIE_NIL)
            {
                IVsSolution solution = sccProvider.GetVsService(typeof(SVsSolution)) as IVsSolution;
                if (solution != null)
                {
                    solution.UnadviseSolutionEvents(solutionEventsCookie);
                }
                solutionEventsCookie = VSConstants.VSCOOKIE_NIL;
            }
        }
    }
}
