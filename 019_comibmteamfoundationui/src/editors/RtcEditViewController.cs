/*
 * An abstract base controller hosts a tabbed editor control inside a Visual Studio document
 * window. It creates an empty placeholder file in a temp folder and opens it through the shell
 * with the custom editor factory, so the editor gets a real document frame. It flags that document
 * so it cannot be saved under another name and stays out of the recent-files list, then asks the
 * editor pane to build the tabbed control. Loading and saving run as background OperationRunner
 * jobs that subclasses supply; the completion callbacks update the caption, the dirty state and
 * the editor manager's registration. CreateTabbedEditor must succeed before most other members are
 * used, because they read the editor or window frame it sets; closing releases the placeholder
 * file and unregisters the controller.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.RTC.NET.diagnostic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.OLE.Interop;
using com.ibm.team.foundation.ui.resources;
using System.Windows.Threading;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.vs.client;
using com.ibm.team.foundation.ui.operationrunner;

namespace com.ibm.team.foundation.ui.editors
{
	public abstract partial class RtcEditViewController
	{
        /// <summary>
        /// Base name for the placeholder file, set once in the constructor and turned into a full
        /// path in CreateTabbedEditor.
        /// </summary>
        private string UniqueDocumentFileName;
        /// <summary>
        /// Key under which the editor manager tracks this controller. It starts as the unique file
        /// name; after the first successful save of a new item it becomes EditedArtifactId, so
        /// CleanupController later unregisters under the current key.
        /// </summary>
        private string editManagerControllerId;

        /// <summary>
        /// Set only when the frame's document view is an RtcEditorPane. Many public members
        /// dereference it without a check, so they need a successful CreateTabbedEditor first.
        /// </summary>
        protected RtcTabbedEditorControl editor;
        /// <summary>
        /// Frame returned by OpenSpecificEditor, assigned only after the whole open sequence
        /// succeeds; ShowEditor and CloseEditor do nothing while it is null.
        /// </summary>
        private IVsWindowFrame editWindow;
        /// <summary>
        /// Hierarchy the document was opened under; FetchEditDataCompleted queries it with
        /// documentId for the caption the shell reports.
        /// </summary>
        private IVsUIHierarchy editHierachy;
        private uint documentId;
        /// <summary>
        /// Header passed at creation, used as the caption when the shell's caption is missing or
        /// still the loading message.
        /// </summary>
        private string defaultCaption;
        /// <summary>
        /// Full placeholder path, null until CreateTabbedEditor computes it; cleanup deletes the
        /// file only when this is non-empty.
        /// </summary>
        private string dummyFile;
        /// <summary>
        /// Kept open for the editor's lifetime and closed in CleanupController before the file is
        /// deleted.
        /// </summary>
        private FileStream stream;
        /// <summary>
        /// Explicitly assigned dispatcher that takes priority over the parent's.
        /// </summary>
        private Dispatcher currentDispatcher;
        private Wrapper wrapper;
        /// <summary>
        /// Identity of the edited artifact; SaveCompleted reads it after the first save of a new
        /// item to re-key the controller in the editor manager.
        /// </summary>
        protected abstract string EditedArtifactId { get; set; }


        public DependencyObject Parent { get; set; }
        public bool NewFlag { get; private set; }
        /// <summary>
        /// Resolves in order: an explicitly set dispatcher, then the parent's dispatcher, otherwise
        /// null.
        /// </summary>
        public Dispatcher CurrentDispatcher
        {
            get
            {
                if (currentDispatcher != null)
                {
                    return currentDispatcher;
                }
                if (Parent != null)
                {
                    return Parent.Dispatcher;
                }
                return null;
            }
            set
            {
                currentDispatcher = value;
            }
        }
        /// <summary>
        /// Placeholder path for subclasses; null before CreateTabbedEditor runs.
        /// </summary>
        protected string DocumentFilePath
        {
            get
            {
                return dummyFile;
            }
        }

        internal RtcTabbedEditorControl Editor
        {
            get
            {
                return editor;
            }
        }
        /// <summary>
        /// The setter pushes menu contributions to the editor only if the editor already exists,
        /// which is why CreateTabbedEditor assigns Wrapper after the editor has been created.
        /// </summary>
        protected Wrapper Wrapper
        {
            get
            {
                return wrapper;
            }
            set
            {
                wrapper = value;
                if (wrapper != null && editor != null)
                {
                    editor.SetMenuContributionsFromWrapper(wrapper);
                }
            }
        }
        /// <summary>
        /// Reads straight from the editor, so it needs CreateTabbedEditor to have produced one.
        /// </summary>
        public bool IsEditorDirty
        {
            get
            {
                return editor.Dirty;
            }
        }
        /// <summary>
        /// True once a load finished and the shell caption could be read and applied; Refresh sets
        /// it back to false.
        /// </summary>
        public bool Loaded { get; private set; }
        public event EventHandler<EventArgs> PageDirtyEvent;

        /// <summary>
        /// The null check skips the call when nobody has subscribed.
        /// </summary>
        public void RaisePageDirty(object sender, EventArgs e)
        {
            if (PageDirtyEvent != null)
            {
                PageDirtyEvent(sender, e);
            }
        }

        /// <summary>
        /// Only records state; no file, window or editor exists until CreateTabbedEditor runs. The
        /// manager key starts equal to the unique file name.
        /// </summary>
        public RtcEditViewController(DependencyObject parent, string uniqueFileName, uint editDocumentId, bool newFlag)
		{
            Parent = parent;
			UniqueDocumentFileName = uniqueFileName;
            documentId = editDocumentId;
            NewFlag = newFlag;
            editManagerControllerId = uniqueFileName;
		}

        /// <summary>
        /// Opens the document window in a fixed order: placeholder file, tool window and its
        /// package, UI hierarchy, OpenSpecificEditor, running-document flags, editor pane, then
        /// show, layout and load. Each failed step traces, shows the same error dialog and returns
        /// early, leaving editWindow null.
        /// </summary>
        public void CreateTabbedEditor(string header, Uri image, Wrapper wrapper)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering CreateTabbedEditor");
            try
            {
                IVsUIShellOpenDocument docService = (IVsUIShellOpenDocument)Package.GetGlobalService(typeof(IVsUIShellOpenDocument));
                // The placeholder sits in the editor manager's edit folder under the system temp
                // folder; the folder is created when missing.
                String TempPath = Path.Combine(Path.GetTempPath(), RtcEditorManager.DefaultInstance.EditFolder);
                if (!Directory.Exists(TempPath))
                {
                    Directory.CreateDirectory(TempPath);
                }
                // For example, a unique name "item42" becomes "<temp>\<EditFolder>\item42.myext";
                // ChangeExtension replaces whatever last extension the name already had.
                dummyFile = Path.ChangeExtension(Path.Combine(TempPath, UniqueDocumentFileName), ".myext");

                // Append mode creates the file if it is missing without truncating it.
                // FileShare.Read lets the shell open it for reading while other writers are
                // refused.
                stream = new FileStream(dummyFile, FileMode.Append, FileAccess.Write, FileShare.Read);


                // Selects the custom editor factory, so the shell creates this package's editor
                // pane for the file instead of a text editor.
                Guid factoryGuid = new Guid(RtcEditorFactory.guidString);

                string physicalView = null;
                Guid logicalView = VSConstants.LOGVIEWID_Primary;

                IVsWindowFrame windowFrame = null;
                //Get a hold of the tool window and it's IUIHierachy
                ToolWindowPane window = null;
                // The package that owns the tool window is later handed to OpenSpecificEditor as
                // its service provider.
                IToolWindowProvider provider = Package.GetGlobalService(typeof(SToolWindowProvider)) as IToolWindowProvider;
                if (provider != null)
                {
                    window = provider.GetToolWindow();
                }
                else
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, String.Format("RtcEditViewController: No tool window provider"));
                    MessageDialog.Error(Parent, UiUtilsResources.Error_Opening_Editor_Title, UiUtilsResources.Error_Opening_Editor_Message);
                    return;
                }
                if (window == null)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, String.Format("RtcEditViewController: Could not find tool window"));
                    MessageDialog.Error(Parent, UiUtilsResources.Error_Opening_Editor_Title, UiUtilsResources.Error_Opening_Editor_Message);
                    return;
                }
                Microsoft.VisualStudio.Shell.Package servicedPackage = window.Package as Microsoft.VisualStudio.Shell.Package;


                // The UI hierarchy becomes the owner of the document and is kept for the caption
                // lookup after loading.
                IUIHierarchyProvider uiProvider = Package.GetGlobalService(typeof(SUIHierarchyProvider)) as IUIHierarchyProvider;
                IVsUIHierarchy hierarchy = null;
                if (uiProvider != null)
                {
                    hierarchy = uiProvider.GetUIHierarchy();
                }
                else
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, String.Format("RtcEditViewController: No ui hierarchy provider"));
                    MessageDialog.Error(Parent, UiUtilsResources.Error_Opening_Editor_Title, UiUtilsResources.Error_Opening_Editor_Message);
                    return;
                }
                if (hierarchy == null)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, String.Format("RtcEditViewController: could not get UI hierarchy for editor"));
                    MessageDialog.Error(Parent, UiUtilsResources.Error_Opening_Editor_Title, UiUtilsResources.Error_Opening_Editor_Message);
                    return;
                }

                // The loading message is the frame's initial caption; FetchEditDataCompleted
                // replaces it once data has arrived.
                int res = docService.OpenSpecificEditor(0, dummyFile, ref factoryGuid, physicalView, ref logicalView, UiUtilsResources.Loading_Editor_Message, hierarchy, documentId, IntPtr.Zero, servicedPackage, out windowFrame);
                if (res != VSConstants.S_OK)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, String.Format("RtcEditViewController: Opening editor call failed"));
                    MessageDialog.Error(Parent, UiUtilsResources.Error_Opening_Editor_Title, UiUtilsResources.Error_Opening_Editor_Message);
                    return;
                }
                // When the call succeeds but returns no frame, the method ends without showing
                // anything and without an error dialog.
                if (windowFrame != null)
                {

                    IVsRunningDocumentTable runningDocumentTable = (IVsRunningDocumentTable)Package.GetGlobalService(typeof(SVsRunningDocumentTable));
                    uint cookie;
                    IntPtr docDataPtr;
                    IVsHierarchy vsHierarchy = null;
                    uint itemId;
                    //Lock the document and turn off the save as option
                    res = runningDocumentTable.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, dummyFile, out vsHierarchy, out itemId, out docDataPtr, out cookie);

                    if (res != VSConstants.S_OK)
                    {
                        RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, String.Format("RtcEditViewController: Could not lock dummy file {0}", dummyFile));
                        MessageDialog.Error(Parent, UiUtilsResources.Error_Opening_Editor_Title, UiUtilsResources.Error_Opening_Editor_Message);
                        return;
                    }

                    // The final argument 1 sets the flag instead of clearing it, so the shell
                    // offers no Save As for the placeholder.
                    res = runningDocumentTable.ModifyDocumentFlags(cookie, (uint)_VSRDTFLAGS.RDT_DontSaveAs, 1);

                    if (res != VSConstants.S_OK)
                    {
                        RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, String.Format("RtcEditViewController: Could not turn off save as {0}", dummyFile));
                        MessageDialog.Error(Parent, UiUtilsResources.Error_Opening_Editor_Title, UiUtilsResources.Error_Opening_Editor_Message);
                        return;
                    }

                    // Keeps the temp placeholder path out of the recently used file list.
                    res = runningDocumentTable.ModifyDocumentFlags(cookie, (uint)_VSRDTFLAGS.RDT_DontAddToMRU, 1);

                    if (res != VSConstants.S_OK)
                    {
                        RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, String.Format("RtcEditViewController: Could not turn off MRU {0}", dummyFile));
                        MessageDialog.Error(Parent, UiUtilsResources.Error_Opening_Editor_Title, UiUtilsResources.Error_Opening_Editor_Message);
                        return;
                    }

                    res = runningDocumentTable.UnlockDocument((uint)_VSRDTFLAGS.RDT_NoLock, cookie);
                    if (res != VSConstants.S_OK)
                    {
                        RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, String.Format("RtcEditViewController: Could not unlock dummy file {0}", dummyFile));
                        MessageDialog.Error(Parent, UiUtilsResources.Error_Opening_Editor_Title, UiUtilsResources.Error_Opening_Editor_Message);
                        return;
                    }
                    object runningObject;
                    // The document view is the pane the factory created; when it is not an
                    // RtcEditorPane the editor field stays null.
                    windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out runningObject);
                    RtcEditorPane editorPane = runningObject as RtcEditorPane;
                    if (editorPane != null)
                    {
                        editor = editorPane.InitializeEditor(Parent, this, header, image, editManagerControllerId);
                    }
                    // Order matters: Wrapper comes after the editor so its menu contributions
                    // reach it, and editWindow and editHierachy are set before LoadData because
                    // the load callback uses both through SetCaption and GetProperty.
                    Wrapper = wrapper;
                    editWindow = windowFrame;
                    editHierachy = hierarchy;
                    defaultCaption = header;
                    // The frame is shown, the subclass lays out tabs, and only then the background
                    // fetch starts.
                    windowFrame.Show();
                    LayoutEditor();
                    LoadData();
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting CreateTabbedEditor");
                }
            }
            catch (Exception e)
            {
                // Any exception during opening is reported and followed by InternalClose, which
                // unregisters the controller and removes the placeholder without raising the
                // closed event.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Error opening editor " + e);
                ExceptionHandler.Handle(Parent, UiUtilsResources.Error_Opening_Editor_Title, UiUtilsResources.Error_Opening_Editor_Message, e);
                InternalClose();
            }
        }
        public void ResetLayout(String header, Uri image)
        {
            editor.ResetLayout(header, image);
        }
        /// <summary>
        /// Shows the same editor control in a dialog instead of a document frame; with no editor
        /// the dialog opens empty.
        /// </summary>
        public void ShowEditorInDialog()
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering ShowEditorInDialog");
            RTCDialog popupWindow = new RTCDialog(Parent);
            if (editor != null)
            {
                popupWindow.Content = editor;
            }
            popupWindow.Show();
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting ShowEditorInDialog");
        }

        public void ShowEditor()
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering ShowEditor");
            if (editWindow != null)
            {
                editWindow.Show();
            }
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting ShowEditor");
        }

        /// <summary>
        /// Controller cleanup and the closed event run before the frame itself is closed; nothing
        /// happens when no frame was ever opened.
        /// </summary>
        public void CloseEditor()
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering CloseEditor");
            if (editWindow != null)
            {
                Close();
                editWindow.CloseFrame(65792u);
            }
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting CloseEditor");
        }

        public void SetCaption(String caption)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering SetCaption");
            // A failing result is only traced; the caller gets no error.
            int res = editWindow.SetProperty((int)__VSFPROPID.VSFPROPID_Caption, caption);
            
            if (res != VSConstants.S_OK)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, String.Format("RtcEditViewController: Could not change window name to {0}", caption));
                return;
            }
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting SetCaption");
        }

        /// <summary>
        /// This and the next two methods forward straight to the editor and need it to exist.
        /// </summary>
        public void AddCustomInfoPanel(UserControl customControl)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering AddCustomInfoPanel");
            editor.AddCustomInfoPanel(customControl);
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting AddCustomInfoPanel");
        }

        public void AddCustomButtonPanel(UserControl buttonPanel)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering AddCustomButtonPanel");
            editor.AddCustomButtonPanel(buttonPanel);
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting AddCustomButtonPanel");
        }

        public void AddCustomComtrolPanel(UserControl controlPanel)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering AddCustomContorlPanel");
            editor.AddCustomContorlPanel(controlPanel);
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting AddCustomContorlPanel");
        }

        public void SetEditHeader(string editHeader)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering SetEditHeader");
            editor.EditHeader = editHeader;
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting SetEditHeader");
        }

        public void SetItemIcon(Uri itemIcon)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering SetItemIcon");
            editor.ItemIcon = itemIcon;
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting SetItemIcon");
        }

		/// <summary>
		/// Full close: cleanup plus the closed event. InternalClose skips the event, which suits a
		/// failed open.
		/// </summary>
		internal void Close()
		{
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering Close");
            InternalClose();
            RaiseEditorClosed();
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting Close");
		}
        protected void InternalClose()
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering InternalClose");
            CleanupController();
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting InternalClose");
        }

        /// <summary>
        /// Runs subclass Cleanup, removes the manager entry, closes the stream, then deletes the
        /// file. The stream has to be closed first, because deleting a file with an open handle
        /// fails on Windows. An exception at any step skips the later steps and is only traced.
        /// </summary>
        internal void CleanupController()
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering CleanupController");
            try
            {
                Cleanup();
                RtcEditorManager.DefaultInstance.DeleteController(editManagerControllerId);
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "Removed controller instance from editor manager");
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "Disposed stream");
                }
                if (!string.IsNullOrEmpty(dummyFile))
                {
                    File.Delete(dummyFile);
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "Deleted dummy file " + dummyFile);
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Error closing controller " + e);
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Dummy file for controller is " + dummyFile);
            }
           
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting CleanupController");
            
        }
		/// <summary>
		/// The subclass hook runs synchronously, before the asynchronous fetch begins.
		/// </summary>
		protected void LoadData()
		{
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering LoadData");
            InitializeBeforeLoad();
            StartOperationRunner();
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting LoadData");
		}

        protected void AddTab(string caption, FrameworkElement tabPage)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering AddTab");
            if (editor != null)
            {
                editor.AddTab(caption, tabPage);
            }
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting AddTab");
        }
        /// <summary>
        /// Returns null when there is no editor to add the panel to.
        /// </summary>
        protected TabbedEditorDefaultCaption AddDefaultInfoPanel(string label, string name)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering AddDefaultInfoPanel");
            if (editor != null)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting AddDefaultInfoPanel");
                return editor.AddDefaultInfoPanel(label, name);
            }
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting AddDefaultInfoPanel");
            return null;
        }

        /// <summary>
        /// Default has no state identifier; subclasses override it to supply one.
        /// </summary>
        public virtual string GetStateID()
        {
            return null;
        }
        protected virtual void InitializeBeforeLoad()
        {
        }

        /// <summary>
        /// Uses the calling thread's dispatcher through the static Dispatcher.CurrentDispatcher,
        /// not the CurrentDispatcher property. The runner is non-blocking, and editor.InProgress is
        /// paired with editor.Done in FetchEditDataCompleted.
        /// </summary>
        protected virtual void StartOperationRunner()
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering StartOperationRunner");
            IProgressViewer viewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, UiUtilsResources.Loading_Editor_Message);
            OperationRunner<object, object> opRunner = new OperationRunner<object, object>(viewer);
            opRunner.IsBlocking = false;
            editor.InProgress();
            opRunner.Run(FetchEditDataOperation, null, FetchEditDataCompleted);
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting StartOperationRunner");
        }

        protected abstract void LayoutEditor();
        protected abstract object FetchEditDataOperation(object arg, IProgressMonitor monitor);

        /// <summary>
        /// Done always runs first, even on cancel. On error the failure is reported, the caption
        /// stays unchanged and Loaded stays false. On success the subclass shows the data and the
        /// caption is settled; for example, if the hierarchy still reports the loading message, the
        /// caption becomes defaultCaption, otherwise the reported caption is applied again.
        /// </summary>
        protected virtual void FetchEditDataCompleted(object arg, object result, bool isCancelled, Exception error)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering FetchEditDataCompleted");
            editor.Done();
            if (isCancelled)
            {
                return;
            }

            if (error != null)
            {
                ExceptionHandler.Handle(Parent, UiUtilsResources.Error_Opening_Editor_Title, UiUtilsResources.Error_Opening_Editor_Message, error);
            }
            else
            {
                DisplayInitialEditData();
                object saveAsName;
                // If this lookup fails, Loaded stays false, yet DisplayCompleted still runs.
                int res = editHierachy.GetProperty(documentId, (int)__VSHPROPID.VSHPROPID_Caption, out saveAsName);
                if (res == VSConstants.S_OK)
                {
                    string tempString = saveAsName as string;
                    if (tempString == null || tempString.Equals(UiUtilsResources.Loading_Editor_Message))
                    {
                        SetCaption(defaultCaption);
                    }
                    else
                    {
                        SetCaption(tempString);
                    }
                    Loaded = true;
                }
                DisplayCompleted();
            }
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting FetchEditDataCompleted");
        }
        protected abstract void DisplayInitialEditData();

        /// <summary>
        /// Freshly displayed data counts as unmodified, so dirty is cleared and refresh becomes
        /// available.
        /// </summary>
        protected virtual void DisplayCompleted()
        {
            editor.EnableRefreshButton(true);
            editor.Dirty = false;
        }

        /// <summary>
        /// Marks the controller as not loaded and shows the loading message while the new fetch
        /// runs; FetchEditDataCompleted decides the final caption.
        /// </summary>
        public virtual void Refresh()
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering Refresh");
            Loaded = false;
            SetCaption(UiUtilsResources.Loading_Editor_Message);
            LoadData();
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting Refresh");
        }

        protected virtual void Cleanup()
        {

        }

        /// <summary>
        /// Default accepts the input; subclasses override it to enforce required fields.
        /// </summary>
        public virtual bool CheckMandatoryFields()
        {
            return true;
        }

        public abstract string GetCaption();

        public virtual void SetEditorData(object editorData)
        {

        }
  
        /// <summary>
        /// Save is disabled and the progress indicator shown until SaveCompleted; the status bar
        /// text includes the current caption from GetCaption.
        /// </summary>
        public virtual void Save()
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering Save");
            IProgressViewer viewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, String.Format(UiUtilsResources.Saving_Title, GetCaption()));
            OperationRunner<object, object> opRunner = new OperationRunner<object, object>(viewer);
            editor.EnableSave = false;
            editor.InProgress();
            opRunner.Run(RunSaveOperation, null, SaveCompleted);
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting Save");
        }

        protected abstract object RunSaveOperation(object arg, IProgressMonitor monitor);

        /// <summary>
        /// DoPostSave runs before the checks, so they see the dirty state it set. For example, a
        /// new item saved without error leaves Dirty false, raises the undirty notification, clears
        /// NewFlag and re-keys the manager from the unique file name to EditedArtifactId.
        /// </summary>
        protected virtual void SaveCompleted(object arg, object result, bool isCancelled, Exception error)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering SaveCompleted");
            editor.Done();
            DoPostSave(arg, result, isCancelled, error);
            if (error == null && !isCancelled && !editor.Dirty)
            {
                RaisePageUndirty(this, EventArgs.Empty);
            }
            if (error == null && !editor.Dirty && NewFlag)
            {
                NewFlag = false;
                // With a null artifact id NewFlag is still cleared, but the manager keeps the
                // original key.
                if (EditedArtifactId != null)
                {
                    RtcEditorManager.DefaultInstance.UpdateEditor(documentId, EditedArtifactId);
                    editManagerControllerId = EditedArtifactId;
                }
            }
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting SaveCompleted");
        }

        /// <summary>
        /// On cancel the dirty state is left as it was. On error the editor is marked dirty again
        /// so the unsaved changes are not lost, and on success it is cleared.
        /// </summary>
        protected virtual void DoPostSave(object arg, object result, bool isCancelled, Exception error)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Entering DoPostSave");
            if (isCancelled)
            {
                return;
            }
            if (error != null)
            {
                editor.Dirty = true;
                ExceptionHandler.Handle(Parent, UiUtilsResources.Save_Failed_Title, UiUtilsResources.UNEXPECTED_PROBLEM_WIZARD, error);
            }
            else
            {
                editor.Dirty = false;
            }
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "RtcEditViewController: Exiting DoPostSave");
        }
	}

}
