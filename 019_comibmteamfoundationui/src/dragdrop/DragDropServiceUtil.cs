using System;
using System.Windows;

namespace com.ibm.team.foundation.ui.dragdrop
{
    /// <summary>
    /// Hands the drag events of the views to the parts that listen, so that a view can take
    /// drops of objects that other parts' views drag.
    /// </summary>
    public class DragDropServiceUtil
    {
        public static readonly DragDropServiceUtil DefaultInstance = new DragDropServiceUtil();

        public event EventHandler<RTCDragEventArgs> RTCDropEvent;

        public event EventHandler<RTCDragEventArgs> RTCDragEnterEvent;

        public event EventHandler<RTCDragEventArgs> RTCDragLeaveEvent;

        public event QueryContinueDragEventHandler RTCQueryContinueDragEvent;

        public event GiveFeedbackEventHandler RTCGiveFeedbackDragEvent;

        public void RaiseOnRTCDropEvent(object sender, RTCDragEventArgs e)
        {
            Raise(RTCDropEvent, sender, e);
        }

        public void RaiseOnRTCDragEnterEvent(object sender, RTCDragEventArgs e)
        {
            Raise(RTCDragEnterEvent, sender, e);
        }

        public void RaiseOnRTCDragLeaveEvent(object sender, RTCDragEventArgs e)
        {
            Raise(RTCDragLeaveEvent, sender, e);
        }

        public void RaiseOnRTCQueryContinueDragEvent(object sender, QueryContinueDragEventArgs e)
        {
            QueryContinueDragEventHandler handler = RTCQueryContinueDragEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public void RaiseOnRTCGiveFeedbackDragEvent(object sender, GiveFeedbackEventArgs e)
        {
            GiveFeedbackEventHandler handler = RTCGiveFeedbackDragEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private static void Raise(EventHandler<RTCDragEventArgs> handler, object sender, RTCDragEventArgs e)
        {
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
