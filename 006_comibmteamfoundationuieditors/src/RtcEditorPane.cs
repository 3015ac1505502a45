using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.Win32;
using Microsoft.VisualStudio;

using IServiceProvider = System.IServiceProvider;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;
using com.ibm.team.foundation.ui.editors.resources;

namespace com.ibm.team.foundation.ui.editors
{
    /// <summary>
    /// This will be instantiated by the package and will be the child component of
    /// the package i.e. an child window pane. It has to derive from WindowPane.
    /// It is indirectly derived from IVsWindowPane
    /// 
    /// this class has two major roles:
    /// 1. Represents the actual editor window
    /// 2. Acts as a IPerist interface that the editor factory's CreateEditorInstance expects to load the file
    /// </summary>
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(Microsoft.VisualStudio.TextManager.Interop.IVsTextViewEvents))]
    public sealed class RtcEditorPane : WindowPane, IVsPersistDocData, IPersistFileFormat, IPersist, IOleCommandTarget
    {
        #region Properties

        private RtcTabbedEditorControl Editor { get; set; }
        /// <summary>
        /// Holds the reference to the element host which will allow mapping of Windows to WPF
        /// user control
        /// </summary>
        private System.Windows.Forms.Integration.ElementHost host;

        /// <summary>
        /// Holds the reference to actual editor control which is a WPF control
        /// </summary>
        private RtcTabbedEditorControl editorControl;

        // The file being edited
        private string fileName = string.Empty;

        /// <summary>
        /// Set only by InitializeEditor; Save uses it and fails with a null reference if it was
        /// never set.
        /// </summary>
        private RtcEditViewController controller = null;

        /// <summary>
        /// The only format index accepted by InitNew.
        /// </summary>
        private const uint MyFormat = 0;  // only one format, this could be a flag
        private const string MyExtension = ".dto";

        private bool loading;

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Standard constructor for the editor
        /// </summary>
        public RtcEditorPane() : base(null)
        {
            // Creates the host and editor control up front, so editorControl is ready for
            // InitializeEditor before the shell asks for Window.
            PrivateInit();
        }

        #endregion Constructor

        #region Get/Set Functions

        /// <summary>
        /// This property returns the handle to the editor window
        /// </summary>
        public override System.Windows.Forms.IWin32Window Window
        {
            get { return GetElementHost(); }
        }

        /// <summary>
        /// Returns the element host, creating it together with the editor control on first use.
        /// </summary>
        /// <returns></returns>
        public System.Windows.Forms.Integration.ElementHost GetElementHost()
        {
            if (host == null)
            {
                host = new System.Windows.Forms.Integration.ElementHost();
                editorControl = new RtcTabbedEditorControl();
                editorControl.ParentWindowPane = this;
                host.Child = editorControl;
                host.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            return host;
        }

        #endregion

        #region Methods ( private )

        /// <summary>
        /// Private initilization, allows constructor overloads to still call the same
        /// initialization routine for common code.
        /// </summary>
        private void PrivateInit()
        {
            loading = false;
            if (host == null)
            {
                host = new System.Windows.Forms.Integration.ElementHost();
                editorControl = new RtcTabbedEditorControl();
                editorControl.ParentWindowPane = this;
                host.Child = editorControl;
                host.Dock = System.Windows.Forms.DockStyle.Fill;
            }
        }

        /// <summary>
        /// Implementation of the Dispose method
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // base.Dispose runs in finally so the pane is torn down even if disposing the host
            // throws.
            try
            {
                if (disposing)
                {
                    if (host != null)
                    {
                        if (!host.IsDisposed)
                        {
                            host.Dispose();
                        }
                        host = null;
                    }
                    if (editorControl != null)
                    {
                        // Drops the reference only; the control was the host's child and went with
                        // the host's disposal.
                        editorControl = null;
                    }
                    GC.SuppressFinalize(this);
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion Methods ( private )

        #region IPersist Members

        /// <summary>
        /// IPersist::GetClassID
        /// </summary>
        /// <param name="pClassID"></param>
        /// <returns></returns>
        int IPersist.GetClassID(out Guid pClassID)
        {
            pClassID = new Guid(RtcEditorFactory.guidString);
            return VSConstants.S_OK;
        }

        #endregion

        #region IPersistFileFormat Members

        /// <summary>
        /// IPersistFileFormat::GetClassID
        /// </summary>
        /// <param name="pClassID"></param>
        /// <returns></returns>
        int IPersistFileFormat.GetClassID(out Guid pClassID)
        {
            ((IPersist)this).GetClassID(out pClassID);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// IPersisFileFormat::SaveCompleted
        /// </summary>
        /// <param name="pszFilename"></param>
        /// <returns></returns>
        int IPersistFileFormat.SaveCompleted(string pszFilename)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// IPersistFileFormat::GetCurFile
        /// </summary>
        /// <param name="ppszFilename"></param>
        /// <param name="pnFormatIndex"></param>
        /// <returns></returns>
        int IPersistFileFormat.GetCurFile(out string ppszFilename, out uint pnFormatIndex)
        {
            // Always reports format index 0, matching MyFormat.
            pnFormatIndex = 0;
            ppszFilename = fileName;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// IPersistFileFormat::GetFormatList
        /// </summary>
        /// <param name="ppszFormatList"></param>
        /// <returns></returns>
        int IPersistFileFormat.GetFormatList(out string ppszFormatList)
        {
            char c = '\n';
            // Builds the newline-separated list "My Editor (*.dto)\n*.dto\n\n"; the doubled
            // separator ends the list.
            ppszFormatList = string.Format(CultureInfo.InvariantCulture, "My Editor (*{0}){1}*{0}{1}{1}", MyExtension, c);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// IPersistFileFormat::InitNew
        /// </summary>
        /// <param name="nFormatIndex"></param>
        /// <returns></returns>
        int IPersistFileFormat.InitNew(uint nFormatIndex)
        {
            //This method is called by the Editor Factory in order for us
            //to create a new file
            if (nFormatIndex != MyFormat)
                return VSConstants.E_INVALIDARG;
            editorControl.Dirty = false;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Loads a file
        /// </summary>
        /// <param name="pszFilename"></param>
        /// <param name="grfMode"></param>
        /// <param name="fReadOnly"></param>
        /// <returns></returns>
        int IPersistFileFormat.Load(string pszFilename, uint grfMode, int fReadOnly)
        {
            // A null name is accepted only when a file name is already known, as on reload.
            if (pszFilename == null && String.IsNullOrEmpty(fileName))
                return VSConstants.E_INVALIDARG;
            // loading stays true for the whole load and is reset in finally, even if notification
            // throws.
            loading = true;
            int hr = VSConstants.S_OK;
            try
            {
                bool useFileName = false;

                if (pszFilename == null)
                {
                    // Note that the Save dialog doesn't handle this.
                    useFileName = true;
                }

                // Clears the control's dirty flag, then tells the running document table the
                // document changed so it queries the state again.
                editorControl.Dirty = false;
                if (!useFileName)
                {
                    fileName = pszFilename;
                }
                NotifyDocChanged();
            }
            finally
            {
                loading = false;
            }
            return hr;
        }

        /// <summary>
        /// Determines if this file type has unsaved changes.
        /// </summary>
        /// <param name="pfIsDirty"></param>
        /// <returns></returns>
        int IPersistFileFormat.IsDirty(out int pfIsDirty)
        {
            if (editorControl.Dirty)
            {
                pfIsDirty = 1;
            }
            else
            {
                pfIsDirty = 0;
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// IPersistFileFormat::Save
        /// </summary>
        /// <param name="pszFilename"></param>
        /// <param name="fRemember"></param>
        /// <param name="nFormatIndex"></param>
        /// <returns></returns>
        int IPersistFileFormat.Save(string pszFilename, int fRemember, uint nFormatIndex)
        {
            // Only ArgumentException and IOException are mapped to E_FAIL; any other exception
            // from controller.Save propagates to the caller.
            int hr = VSConstants.S_OK;
            try
            {
                controller.Save();
            }
            catch (ArgumentException)
            {
                hr = VSConstants.E_FAIL;
            }
            catch (IOException)
            {
                hr = VSConstants.E_FAIL;
            }
            return hr;
        }
        #endregion IPersistFileFormat Members

        #region IVsPersistDocData Members

        /// <summary>
        /// Stores whether a specific document has changes that need to be saved
        /// </summary>
        /// <param name="pfDirty"></param>
        /// <returns>S_OK if successful</returns>
        int IVsPersistDocData.IsDocDataDirty(out int pfDirty)
        {
            return ((IPersistFileFormat)this).IsDirty(out pfDirty);
        }

        /// <summary>
        /// IVsPersistDocData::SaveDocData
        /// </summary>
        /// <param name="dwSave"></param>
        /// <param name="pbstrMkDocumentNew"></param>
        /// <param name="pfSaveCanceled"></param>
        /// <returns></returns>
        int IVsPersistDocData.SaveDocData(VSSAVEFLAGS dwSave, out string pbstrMkDocumentNew, out int pfSaveCanceled)
        {
            pbstrMkDocumentNew = null;
            pfSaveCanceled = 0;
            int hr = VSConstants.S_OK;

            switch (dwSave)
            {
                case VSSAVEFLAGS.VSSAVE_Save:
                case VSSAVEFLAGS.VSSAVE_SaveAs:
                case VSSAVEFLAGS.VSSAVE_SaveCopyAs:
                case VSSAVEFLAGS.VSSAVE_SilentSave:
                    // Get the  file path
                    IVsQueryEditQuerySave2 queryEditQuerySave = (IVsQueryEditQuerySave2)this.GetService(typeof(SVsQueryEditQuerySave));
                    // Call QueryEditQuerySave
                    uint result = 0;
                    // Asks the shell whether the file may be saved, e.g. to check it out or make
                    // it writable, before anything is written.
                    hr = queryEditQuerySave.QuerySaveFile(
                             fileName,       // Full path to the file
                             0,              // Flags
                             null,           // Information on the files
                             out result
                    );
                    if (ErrorHandler.Failed(hr))
                    {
                        return hr;
                    }

                    // Process according to result from QueryEdit
                    switch ((tagVSQuerySaveResult)result)
                    {
                        case tagVSQuerySaveResult.QSR_NoSave_Continue:
                            // In this case there is nothing to do.
                            break;

                        case tagVSQuerySaveResult.QSR_NoSave_Cancel:
                            // ~0 is all bits set, which COM treats as true, reporting the save as
                            // cancelled.
                            pfSaveCanceled = ~0;
                            break;

                        case tagVSQuerySaveResult.QSR_SaveOK:
                        case tagVSQuerySaveResult.QSR_ForceSaveAs:
                            // Save the file

                            IVsUIShell uiShell = (IVsUIShell)this.GetService(typeof(SVsUIShell));

                            // The shell drives the save and calls back into this object's
                            // IPersistFileFormat.Save, which delegates to the controller.
                            hr = uiShell.SaveDocDataToFile(
                                dwSave,
                                this,
                                fileName,
                                out pbstrMkDocumentNew,
                                out pfSaveCanceled
                            );
                            if (ErrorHandler.Failed(hr))
                            {
                                return hr;
                            }
                            break;

                        default:
                            // Any other query result aborts the save with an exception rather than
                            // an HRESULT.
                            throw new NotSupportedException("Unsupported result from QEQS");
                    }
                    break;
                default:
                    // Save flags other than the four listed throw instead of returning an error
                    // code.
                    throw new ArgumentException("Unsupported Save flag");
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Instructs document data object and its loader to reopen the document identified by pszMkDocument without prompting to save
        /// </summary>
        /// <param name="pszMkDocument"></param>
        /// <returns>S_OK if successful</returns>
        int IVsPersistDocData.LoadDocData(string pszMkDocument)
        {
            return ((IPersistFileFormat)this).Load(pszMkDocument, 0, 0);
        }

        /// <summary>
        /// Instructs a document data object to set its path or name
        /// </summary>
        /// <param name="pszDocDataPath"></param>
        /// <returns>S_OK if successful</returns>
        int IVsPersistDocData.SetUntitledDocPath(string pszDocDataPath)
        {
            // The supplied path is not stored; only the dirty flag is reset through InitNew.
            return ((IPersistFileFormat)this).InitNew(MyFormat);
        }

        /// <summary>
        /// Obtains the class identifier (CLSID) of the editor factory (or of the modifier of the default formats, in the executable) responsible for instantiating document data objects
        /// </summary>
        /// <param name="pClassID"></param>
        /// <returns>S_OK if successful</returns>
        int IVsPersistDocData.GetGuidEditorType(out Guid pClassID)
        {
            return ((IPersistFileFormat)this).GetClassID(out pClassID);
        }

        /// <summary>
        /// Closes the document data object. Calling IsDocDataDirty or SaveDocData after this method call may cause Visual Studio to crash (for example, after an error).
        /// </summary>
        /// <returns>S_OK if successful</returns>
        int IVsPersistDocData.Close()
        {
            if (editorControl != null)
            {
                // Closes the control and drops it; IsDirty or InitNew after this would fail on the
                // null control.
                editorControl.Close();
                editorControl = null;
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Indicates whether the document can be reloaded
        /// after it has been changed.
        /// </summary>
        /// <param name="pfReloadable"></param>
        /// <returns>S_OK if successful</returns>
        int IVsPersistDocData.IsDocDataReloadable(out int pfReloadable)
        {
            pfReloadable = 1; //This will always be 1 as we are displaying a file from the disk
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Instructs the document data object about when the document name is changed
        /// </summary>
        /// <param name="grfAttribs"></param>
        /// <param name="pHierNew"></param>
        /// <param name="itemidNew"></param>
        /// <param name="pszMkDocumentNew"></param>
        /// <returns>S_OK if successful</returns>
        int IVsPersistDocData.RenameDocData(uint grfAttribs,
            IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Instructs the editor to reload the document
        /// </summary>
        /// <param name="grfFlags"></param>
        /// <returns>S_OK if successful</returns>
        int IVsPersistDocData.ReloadDocData(uint grfFlags)
        {
            // Reloads under the current name; grfFlags is passed on as the load mode.
            return ((IPersistFileFormat)this).Load(fileName, grfFlags, 0);
        }

        /// <summary>
        /// Reserved for future use.
        /// </summary>
        /// <param name="docCookie"></param>
        /// <param name="pHierNew"></param>
        /// <param name="itemidNew"></param>
        /// <returns>S_OK</returns>
        int IVsPersistDocData.OnRegisterDocData(uint docCookie,
            IVsHierarchy pHierNew, uint itemidNew)
        {
            return VSConstants.S_OK;
        }

        #endregion IVsPersistDocData Members

        #region Helper methods ( private )

        private bool CanEditFile()
        {
            return true;
        }

        /// <summary>
        /// Marks the document as dirty in the running document table.
        /// </summary>
        private void NotifyDocChanged()
        {
            // Make sure our filename is not empty
            if (fileName.Length == 0)
                return;

            // Make sure to inform the RDT that the document is now dirty.
            IVsRunningDocumentTable rdt = (IVsRunningDocumentTable)GetService(typeof(SVsRunningDocumentTable));
            uint cookie;
            IVsHierarchy hierarchy;
            uint documentKey;
            IntPtr docData;
            // Takes a read lock only to get the document cookie; it is released below even when
            // notification fails.
            int hr = rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_ReadLock, fileName, out hierarchy, out documentKey, out docData, out cookie);
            if (hr != VSConstants.S_OK)
            {
                // On failure the trace is written but the code continues with whatever cookie was
                // returned.
                RTCTrace.Msg(TraceLevel.Error, "RtcEditorPane: failed to find and lock " + fileName);
            }

            hr = rdt.NotifyDocumentChanged(cookie, (uint)__VSRDTATTRIB.RDTA_DocDataIsDirty);

            if (hr != VSConstants.S_OK)
            {
                RTCTrace.Msg(TraceLevel.Error, "RtcEditorPane: failed to notify document change");
            }
            int hr2 = rdt.UnlockDocument((uint)_VSRDTFLAGS.RDT_ReadLock, cookie);
            if (hr2 != VSConstants.S_OK)
            {
                RTCTrace.Msg(TraceLevel.Error, "RtcEditorPane: failed to unlock document");
            }
        }

        #endregion Helper methods ( private )

        #region API ( internal )
        /// <summary>
        /// Must be called before Save: it wires the controller used by Save and passes the document
        /// id to the control.
        /// </summary>
        internal RtcTabbedEditorControl InitializeEditor(DependencyObject parent, RtcEditViewController controller, string header, System.Uri image, string id)
        {
            this.controller = controller;
            editorControl.Initialize(header, image, controller, parent);
            editorControl.DocumentId = id;
            return editorControl;
        }

        #endregion API ( internal )

        #region IOleCommandTarget Members

        /// <summary>
        ///  Reports the status of the commands handled by the editor.
        /// </summary>
        /// <param name="pguidCmdGroup"></param>
        /// <param name="cCmds"></param>
        /// <param name="prgCmds"></param>
        /// <param name="pCmdText"></param>
        /// <returns></returns>
        int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            if (prgCmds == null)
                return VSConstants.E_INVALIDARG;

            // Only the first command in the array is examined, even when cCmds is greater than
            // one.
            if (pguidCmdGroup == typeof(VSConstants.VSStd2KCmdID).GUID)
            {
                VSConstants.VSStd2KCmdID cmd = (VSConstants.VSStd2KCmdID)prgCmds[0].cmdID;

                if (cmd == VSConstants.VSStd2KCmdID.PASTE || cmd == VSConstants.VSStd2KCmdID.UNDO)
                {
                    OLECMDF result = OLECMDF.OLECMDF_SUPPORTED;
                    // Paste and undo are reported as supported but hidden and disabled, so the
                    // shell neither shows nor routes them to this editor.
                    result |= OLECMDF.OLECMDF_INVISIBLE;

                    result &= ~OLECMDF.OLECMDF_ENABLED;
                    prgCmds[0].cmdf = (uint)result;
                    return VSConstants.S_OK;
                }
            }
            return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
        }

        #endregion
    }
}
