using System;
using System.Windows;
using Microsoft.VisualStudio.Shell.Interop;

namespace com.ibm.team.foundation.ui.editors
{
    /// <summary>
    /// The forms of opening and closing an editor that the feature editors call besides the
    /// tabbed form, and the events of a closed editor and of a page made clean by a save.
    /// </summary>
    public abstract partial class RtcEditViewController
    {
        /// <summary>Raised when the editor window closes.</summary>
        public event EventHandler<EventArgs> EditorClosedEvent;

        /// <summary>Raised when a save leaves the page without unsaved changes.</summary>
        public event EventHandler<EventArgs> PageUndirtyEvent;

        public void RaisePageUndirty(object sender, EventArgs e)
        {
            if (PageUndirtyEvent != null)
            {
                PageUndirtyEvent(sender, e);
            }
        }

        private void RaiseEditorClosed()
        {
            if (EditorClosedEvent != null)
            {
                EditorClosedEvent(this, EventArgs.Empty);
            }
        }

        public void CreateTabbedEditor(string header)
        {
            CreateTabbedEditor(header, null, null);
        }

        public void CreateTabbedEditor(string header, Uri image)
        {
            CreateTabbedEditor(header, image, null);
        }

        /// <summary>
        /// Opens the editor under the caption of the data set by SetEditorData, without the
        /// toolbar: the single control that LayoutEditor gives AddToEditWindow fills it.
        /// </summary>
        public void CreateSimpleEditor()
        {
            CreateTabbedEditor(GetCaption(), null, null);
            if (editor != null)
            {
                editor.SetToolBarVisibility(false);
            }
        }

        /// <summary>Shows one control in place of the tabs.</summary>
        protected void AddToEditWindow(FrameworkElement control)
        {
            if (editor != null)
            {
                editor.SetContent(control);
            }
        }

        /// <summary>
        /// Closes the editor; with promptSave the user is asked to save unsaved changes first and
        /// may cancel, otherwise they are dropped as by CloseEditor().
        /// </summary>
        public void CloseEditor(bool promptSave)
        {
            if (!promptSave)
            {
                CloseEditor();
            }
            else if (editWindow != null)
            {
                editWindow.CloseFrame((uint)__FRAMECLOSE.FRAMECLOSE_PromptSave);
            }
        }
    }
}
