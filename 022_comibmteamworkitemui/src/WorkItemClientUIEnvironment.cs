using System.Windows;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.web.internalimpl;
using com.ibm.team.workitem.ui.wrappers;

namespace com.ibm.team.workitem.ui
{
    /// <summary>Opens a work item in the IDE's work item editor.</summary>
    public interface IWorkItemEditorHelper
    {
        void OpenWorkItemInDefaultEditor(DependencyObject sender, WorkItemHistoryWrapper workItem);
    }

    /// <summary>
    /// The work item editor of Visual Studio: the item is fetched behind a progress dialog and
    /// opened in an editor window (in the web view when it cannot be loaded).
    /// </summary>
    public class VisualStudioWorkItemEditorHelper : IWorkItemEditorHelper
    {
        public void OpenWorkItemInDefaultEditor(DependencyObject sender, WorkItemHistoryWrapper workItem)
        {
            if (workItem != null)
            {
                WorkItemEditorProviderUtil.OpenWorkIteminEditor(sender, workItem);
            }
        }
    }

    /// <summary>
    /// Where the work item views open work items and web pages; the package sets the Visual
    /// Studio ones at its start.
    /// </summary>
    public static class WorkItemClientUIEnvironment
    {
        private static IWorkItemEditorHelper editorHelper;
        private static IWorkItemWebUIProvider webUIProvider;

        /// <summary>The work item editor (the Visual Studio one until another is set).</summary>
        public static IWorkItemEditorHelper CurrentWorkItemEditorHelper
        {
            get { return editorHelper ?? (editorHelper = new VisualStudioWorkItemEditorHelper()); }
            set { editorHelper = value; }
        }

        /// <summary>The web view that shows work item pages (the Visual Studio one until another is set).</summary>
        public static IWorkItemWebUIProvider CurrentWorkItemWebUIProvider
        {
            get { return webUIProvider ?? VisualStudioWorkItemWebUIProvider.Instance; }
            set { webUIProvider = value; }
        }
    }
}
