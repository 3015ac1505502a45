/*
 * Makes a ListView a drag source for its selected items. The overridden DoDragDrop takes the
 * current selection, asks the supplied callback for a DataObject and starts a copy-only drag with
 * it. While the drag runs, the list's GiveFeedback and QueryContinueDrag events are forwarded to
 * the shared DragDropServiceUtil instance. The handler delegates are kept in fields so that
 * Dispose can detach the same instances the constructor attached.
 */
using System;
using System.Collections;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Diagnostics;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dragdrop;

namespace com.ibm.team.workitem.ui.explorer.pages
{
    public class DragableWorkItems : BaseMultiSelectDragableListViewManager
    {
        /// <summary>
        /// Builds the drag payload from the selected items; returning null means no drag is
        /// started.
        /// </summary>
        public delegate DataObject GetDraggedObjects(IList item);

        protected readonly GetDraggedObjects GetDraggedDataObject;

        /// <summary>
        /// Held as fields so Dispose removes exactly the delegate instances added in the
        /// constructor; a fresh delegate would not match for removal.
        /// </summary>
        private readonly GiveFeedbackEventHandler _giveFeedbackEventHandler;
        private readonly QueryContinueDragEventHandler _queryContinueDragEventHandler;

        /// <summary>
        /// Creates an instance of DragableWorkItems.
        /// </summary>
        /// <param name="listBox">The ListView that should be made dragable.</param>
        /// <param name="getDraggedDataObject">A function to create the data object to be dragged.</param>
        public DragableWorkItems(ListView listBox, GetDraggedObjects getDraggedDataObject) : base(listBox)
        {
            GetDraggedDataObject = getDraggedDataObject;
            _giveFeedbackEventHandler = new GiveFeedbackEventHandler(DragableListViewGiveFeedback);
            _queryContinueDragEventHandler = new QueryContinueDragEventHandler(DragableListViewQueryContinueDrag);

            Listview.GiveFeedback += _giveFeedbackEventHandler;
            Listview.QueryContinueDrag += _queryContinueDragEventHandler;
        }

        protected virtual void DragableListViewQueryContinueDrag(Object sender, QueryContinueDragEventArgs e)
        {
            // Forwards to the shared drag-drop service so its listeners see the list's drag
            // events.
            DragDropServiceUtil.DefaultInstance.RaiseOnRTCQueryContinueDragEvent(sender, e);
        }

        protected virtual void DragableListViewGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            DragDropServiceUtil.DefaultInstance.RaiseOnRTCGiveFeedbackDragEvent(sender, e);
        }

        public override void Dispose()
        {
            base.Dispose();

            // Detaches after base cleanup so the list no longer raises into this instance.
            Listview.GiveFeedback -= _giveFeedbackEventHandler;
            Listview.QueryContinueDrag -= _queryContinueDragEventHandler;
        }

        protected override void DoDragDrop(ListView listBox, MouseEventArgs e)
        {
            IList items = listBox.SelectedItems;
            
            // An empty selection starts no drag and the callback is not called.
            if (items.Count > 0)
            {
                try
                {
                    DataObject obj = GetDraggedDataObject(items);
                    if (obj != null)
                    {
                        // Marked handled before DragDrop.DoDragDrop, which does not return until
                        // the drag operation ends.
                        e.Handled = true;
                        DragDrop.DoDragDrop(listBox, obj, DragDropEffects.Copy);
                    }
                }
                catch (Exception ex)
                {
                    // Failures in the callback or the drag are only traced, so the list stays
                    // usable after a failed drag.
                    RTCTrace.Msg(TraceLevel.Warning, "Error responding to DragEvent :DoDragDrop " + ex.Message);
                }
            }
        }
    }
}
