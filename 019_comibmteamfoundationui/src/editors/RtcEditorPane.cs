/*
 * Hosts a WPF tabbed editor control inside a Visual Studio window pane through an ElementHost, and
 * implements the shell persistence interfaces so the running document table can load, save, reload
 * and close the document. Loading only records the file name and raises a document-changed
 * notification in the running document table. Saving goes through the query-save service and then
 * the shell's SaveDocDataToFile, while the actual writing is done by the controller's Save. The
 * constructor creates the host and control that every other member uses, and InitializeEditor must
 * supply the controller before any save can succeed.
 */
namespace com.ibm.team.foundation.ui.editors
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Forms.Integration;
    using com.ibm.team.RTC.NET.diagnostic;
    using com.ibm.team.foundation.ui.editors;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Designer.Interfaces;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.ComponentModelHost;
    using Microsoft.VisualStudio.Editor;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Text;
    using Microsoft.VisualStudio.TextManager.Interop;
    using Microsoft.VisualStudio.Text.Tagging;
    using com.ibm.team.RTC.NET.diagnostic;
    using com.ibm.team.foundation.core.wrappers;
    using com.ibm.team.foundation.ui.resources;
    using System.IO;

    /// <summary>
    /// Window editor pane for RTC editors.
    /// It contains the bare essential implementation to get an editor pane loaded and working in VS Shell.
    /// </summary>
    [ComVisible(true), ComSourceInterfaces(typeof(IVsTextViewEvents))]
    public sealed class RtcEditorPane : WindowPane, IVsPersistDocData, IPersistFileFormat, IPersist, IOleCommandTarget
    {
        /// <summary>
        /// The only format index this pane accepts: InitNew rejects any other with E_INVALIDARG,
        /// and GetCurFile always reports this one.
        /// </summary>
        const uint MyFormat = 0;
        /// <summary>
        /// Inserted twice into the Save As filter string built by GetFormatList.
        /// </summary>
        const string MyExtension = ".dto";

        /// <summary>
        /// Standard editor command ids that the pane reports as supported but hidden and disabled.
        /// </summary>
        private const uint HiddenStd2KCommandA = 1610;
        private const uint HiddenStd2KCommandB = 1642;

        /// <summary>
        /// Private class property to host the generic editor control in a DTO editor window pane.
        /// </summary>
        private ElementHost host = null;

        /// <summary>
        /// Private class property to refter to the editor user control.
        /// </summary>
        private RtcTabbedEditorControl editorControl = null;
        
        /// <summary>
        /// Private class property to refter to the controller associated with the editor user control.
        /// </summary>
        private RtcEditViewController controller = null;
        
        /// <summary>
        /// Private class property to keep track of file format loading state.
        /// </summary>
        private bool loading = false;
        
        /// <summary>
        /// Private accessor to the editor user control.
        /// </summary>
        private RtcTabbedEditorControl Editor { get; set; }

        /// <summary>
        /// private class property to keep track of file name.
        /// </summary>
        private string fileName = string.Empty;

        /// <summary>
        /// Pane class initializer.
        /// </summary>
        public RtcEditorPane() : base(null)
        {
            // Builds the host and control eagerly, so that editorControl already exists when the
            // shell calls InitNew, Load or IsDirty, which all dereference it.
            PrivateInit();
        }

        /// <summary>
        /// Retriving parent window handle.
        /// </summary>
        public override System.Windows.Forms.IWin32Window Window
        {
            get
            {
                // The shell embeds whatever this returns, so the pane's UI is the ElementHost
                // created in the constructor.
                return GetElementHost();
            }
        }

        /// <summary>
        /// get window element hoset.
        /// </summary>
        public ElementHost GetElementHost()
        {
            // Same creation steps as PrivateInit; since the constructor already ran those, this
            // normally just returns the existing host.
            if (host == null)
            {
                host = new ElementHost();
                editorControl = new RtcTabbedEditorControl();
                // The back-reference lets the control reach the pane that hosts it.
                editorControl.ParentWindowPane = this;
                host.Child = editorControl;
                // Fill makes the WPF control resize together with the pane.
                host.Dock = System.Windows.Forms.DockStyle.Fill; 
            }
            return host;
        }

        /// <summary>
        /// internal class initializer.
        /// </summary>
        private void PrivateInit()
        {
            loading = false;
            if (host == null)
            {
                host = new ElementHost();
                editorControl = new RtcTabbedEditorControl();
                editorControl.ParentWindowPane = this;
                host.Child = editorControl;
                host.Dock = System.Windows.Forms.DockStyle.Fill;
            }
        }

        /// <summary>
        /// dispose pane
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Only drops the reference; the control's Close, which forwards to the
                    // controller, runs only through IVsPersistDocData.Close.
                    if (editorControl != null)
                    {
                        editorControl = null;
                    }
                    GC.SuppressFinalize(this);
                }
            }
            finally
            {
                // Placed in finally so WindowPane cleanup still runs if anything above throws.
                base.Dispose(disposing);
            }
        }

        int IPersist.GetClassID(out Guid pClassID)
    {
            // Uses the editor factory's GUID, so the pane and its factory report the same class
            // id.
            pClassID = new Guid(RtcEditorFactory.guidString);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Ignores the HRESULT of IPersist.GetClassID and always returns S_OK.
        /// </summary>
        int IPersistFileFormat.GetClassID(out Guid pClassID)
        {
            ((IPersist)this).GetClassID(out pClassID);
            return VSConstants.S_OK;
        }

        int IPersistFileFormat.SaveCompleted(string pszFilename)
        {
            return VSConstants.S_OK;
        }

        int IPersistFileFormat.GetCurFile(out string ppszFilename, out uint pnFormatIndex)
        {
            pnFormatIndex = MyFormat;
            // Empty until Load has been called with a non-null path.
            ppszFilename = fileName;
            return VSConstants.S_OK;
        }
        
        int IPersistFileFormat.InitNew(uint nFormatIndex)
        {
            if (nFormatIndex != MyFormat)
            {
                return VSConstants.E_INVALIDARG;
            }
            // A new document starts unchanged; clearing Dirty also sets EnableSave to false in the
            // control.
            editorControl.Dirty = false;
            return VSConstants.S_OK;
        }

        int IPersistFileFormat.GetFormatList(out string ppszFormatList)
        {
            char c = '\n';
            // With ".dto" and a newline, this yields "My Editor (*.dto)\n*.dto\n\n": a
            // description, a newline, a filter, and a final double newline ending the list.
            string format = string.Format(System.Globalization.CultureInfo.InvariantCulture, "My Editor (*{0}){1}*{0}{1}{1}", MyExtension, c);
            ppszFormatList = format;
            return VSConstants.S_OK;
        }

        int IPersistFileFormat.Load(string pszFilename, uint grfMode, int fReadOnly)
        {
            // A null path means reload the current file, which is only rejected when no file name
            // has been remembered yet.
            if (pszFilename == null && string.IsNullOrEmpty(fileName))
            {
                return VSConstants.E_INVALIDARG;
            }
            // The flag is reset in finally, so it cannot stay set if loading throws.
            loading = true;
            int result = VSConstants.S_OK;
            try
            {
                bool isReload = false;
                if (pszFilename == null)
                {
                    // On a reload the remembered file name is kept unchanged.
                    isReload = true;
                }
                editorControl.Dirty = false;
                if (!isReload)
                {
                    fileName = pszFilename;
                }
                // Does nothing while fileName is empty, for example on the first load of an
                // untitled document.
                NotifyDocChanged();
            }
            finally
            {
                loading = false;
            }
            return result;
        }

        int IPersistFileFormat.IsDirty(out int pfIsDirty)
        {
            // Maps the control's bool Dirty flag to the 1 or 0 the interface expects.
            if ( editorControl.Dirty )
            {
                // open document is dirty;
                pfIsDirty = 1;
            }
            else 
            {
                pfIsDirty = 0;
            }
            return VSConstants.S_OK;
        }

        int IPersistFileFormat.Save(string pszFilename, int fRemember, uint nFormatIndex)
        {
            int result = VSConstants.S_OK;
            try
            {
                // The path, remember flag and format index are ignored; the controller does the
                // writing. ArgumentException and IOException become E_FAIL, and other exceptions
                // propagate to the caller. The controller is null until InitializeEditor has run.
                controller.Save();
            }
            catch (ArgumentException)
            {
                // unable to write.
                result = VSConstants.E_FAIL;
            }
            catch (System.IO.IOException)
            {
                result = VSConstants.E_FAIL;
            }

            return result;
        }

        int IVsPersistDocData.IsDocDataDirty(out int pfDirty)
        {
            return ((IPersistFileFormat)this).IsDirty(out pfDirty);
        }

        int IVsPersistDocData.SaveDocData(VSSAVEFLAGS dwSave, out string pbstrMkDocumentNew, out int pfSaveCanceled)
        {
            // Both out values are set first, so every early return below still hands back defined
            // values.
            pbstrMkDocumentNew = null;
            pfSaveCanceled = 0;

            //Based on the dwSave flag determine if the file needs to be saved
            int result = VSConstants.S_OK;
            // Only these four save flags are handled; any other throws ArgumentException.
            switch (dwSave)
            {
                case VSSAVEFLAGS.VSSAVE_Save:
                case VSSAVEFLAGS.VSSAVE_SaveAs:
                case VSSAVEFLAGS.VSSAVE_SaveCopyAs:
                case VSSAVEFLAGS.VSSAVE_SilentSave:
                {
                    // Asks the query-save service whether fileName may be saved; the answer
                    // arrives in qef as a tagVSQuerySaveResult.
                    IVsQueryEditQuerySave2 queryEditQuerySave = (IVsQueryEditQuerySave2)GetService(typeof(SVsQueryEditQuerySave));
                    uint qef = 0;
                    result = queryEditQuerySave.QuerySaveFile(fileName,
                                                              // The path to the document being saved  
                                                              0, // Flags  
                                                              null, // Not supported, always pass null  
                                                              out qef);     // An out parameter to hold the result of the operation 
                    // On failure the HRESULT is returned with no save done and pfSaveCanceled
                    // still 0.
                    if (ErrorHandler.Failed(result)) 
                    {
                        return result;
                    }

                    // Choose what to do based on the result of the operation 
                    switch ((tagVSQuerySaveResult)qef)
                    {
                        // No save is performed here and S_OK is returned.
                        case tagVSQuerySaveResult.QSR_ForceSaveAs:
                            break;
                        case tagVSQuerySaveResult.QSR_NoSave_Cancel:
                            // ~0 is -1, all bits set; any nonzero value tells the caller the save
                            // was cancelled.
                            pfSaveCanceled = ~0;
                            break;
                        case tagVSQuerySaveResult.QSR_SaveOK:
                        // SaveOK and NoSave_Continue both proceed to the shell's
                        // SaveDocDataToFile, which is passed this object as the document data.
                        case tagVSQuerySaveResult.QSR_NoSave_Continue:
                        {
                            //Get the save service
                            IVsUIShell shellService = (IVsUIShell)GetService(typeof(SVsUIShell));

                            //Save the document
                            result = shellService.SaveDocDataToFile(dwSave, this, fileName, out pbstrMkDocumentNew, out pfSaveCanceled);
                            if (ErrorHandler.Failed(result)) 
                            {
                                return result;
                            }
                            break;
                        }
                        default:
                            // Any query result other than the four handled above throws.
                            throw new System.NotSupportedException("Unsupported result from QEQS");
                    }
                    break;
                }
                default:
                    //we do not support or understand any other save flags
                    throw new System.ArgumentException("Unsupported Save flag");
            }
            // S_OK is returned even after a cancel; the cancellation is reported only through
            // pfSaveCanceled.
            return VSConstants.S_OK;
        }

        int IVsPersistDocData.LoadDocData(string pszMkDocument)
        {
            // A null moniker here takes Load's reload path.
            return ((IPersistFileFormat)this).Load(pszMkDocument, 0, 0);
        }

        int IVsPersistDocData.SetUntitledDocPath(string pszDocDataPath)
        {
            // The untitled path is ignored; the document is simply reset as new in format 0.
            return ((IPersistFileFormat)this).InitNew(MyFormat);
        }

        int IVsPersistDocData.GetGuidEditorType(out Guid pClassID)
        {
            return ((IPersistFileFormat)this).GetClassID(out pClassID);
        }

        int IVsPersistDocData.Close()
        {
            if (editorControl != null)
            {
                // Forwards to the controller's Close, then nulls the field so a repeated Close
                // does nothing.
                editorControl.Close();
                editorControl = null;
            }
            return VSConstants.S_OK;
        }

        int IVsPersistDocData.IsDocDataReloadable(out int pfReloadable)
        {
            // Reporting 1 tells the shell it may call ReloadDocData.
            pfReloadable = 1;
            return VSConstants.S_OK;
        }

        int IVsPersistDocData.RenameDocData(uint grfAttribs, IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
        {
            // The rename is ignored, so fileName keeps the old path.
            return VSConstants.S_OK;
        }

        int IVsPersistDocData.ReloadDocData(uint grfFlags)
        {
            // fileName is passed rather than null, so Load takes the non-reload branch and assigns
            // the same name again; grfFlags arrives as grfMode, which Load does not use.
            return ((IPersistFileFormat)this).Load(fileName, grfFlags, 0);
        }

        int IVsPersistDocData.OnRegisterDocData(uint docCookie, IVsHierarchy pHierNew, uint itemidNew)
        {
            return VSConstants.S_OK;
        }

        private bool CanEditFile() 
        {
            return true;
        }

        private void NotifyDocChanged() 
        {
            // Without a file name there is no entry to look up in the running document table.
            if (fileName.Length == 0) {
                return;
            }

            // Get the doc data for this window
            IVsRunningDocumentTable docTable = (IVsRunningDocumentTable)GetService(typeof(SVsRunningDocumentTable));
            uint docCookie;
            IVsHierarchy pIVsHierarchy;
            uint itemID;
            System.IntPtr docData;

            // Get a shared read lock on the document
            int hr = docTable.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_ReadLock, fileName,
                out pIVsHierarchy, out itemID, out docData, out docCookie);
            if (hr != VSConstants.S_OK) {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "RtcEditorPane: failed to find and lock " + fileName);
            }

            // Send notification that the document has changed
            hr = docTable.NotifyDocumentChanged(docCookie, (uint)__VSRDTATTRIB.RDTA_DocDataIsDirty);
            if (hr != VSConstants.S_OK) {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "RtcEditorPane: failed to notify document change");
            }

            // Unlock the shared read lock
            int hr1 = docTable.UnlockDocument((uint)_VSRDTFLAGS.RDT_ReadLock, docCookie);
            if (hr1 != VSConstants.S_OK) {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "RtcEditorPane: failed to unlock document");
            }
        }

        /// <summary>
        /// Initialize an editor for the pane.
        /// </summary>
        internal RtcTabbedEditorControl InitializeEditor(DependencyObject parent, RtcEditViewController controller, string header, Uri image, string id)
        {
            // Save and the control's buttons both rely on this controller, so this must run before
            // either is used.
            this.controller = controller;
            // The control's Initialize calls InitializeComponent, subscribes to the controller's
            // dirty event and shows the progress icon.
            editorControl.Initialize(header, image, controller, parent);
            editorControl.DocumentId = id;
            return editorControl;
        }

        #region IOleCommandTarget
        
        int IOleCommandTarget.QueryStatus(ref System.Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, System.IntPtr pCmdText)
        {
            // A null command array is rejected.
            if (prgCmds == null) return VSConstants.E_INVALIDARG;

            // Only the standard editor command group is inspected, and only its first entry, even
            // when cCmds is greater than 1.
            if (pguidCmdGroup == typeof(VSConstants.VSStd2KCmdID).GUID)
            {
                uint cmd = prgCmds[0].cmdID;
                switch (cmd)
                {
                    case HiddenStd2KCommandA:
                    case HiddenStd2KCommandB:
                        // The command is reported as supported but invisible, with the enabled bit
                        // cleared, so the shell hides it instead of routing it elsewhere.
                        OLECMDF cmdf = OLECMDF.OLECMDF_SUPPORTED;
                        cmdf |= OLECMDF.OLECMDF_INVISIBLE;
                        cmdf &= ~OLECMDF.OLECMDF_ENABLED;
                        prgCmds[0].cmdf = (uint)cmdf;
                        break;
                    default:
                        break;
                }
            }
            // Every other command and group returns S_OK with its cmdf left unchanged.
            return VSConstants.S_OK;
        }

        #endregion
    }
}
