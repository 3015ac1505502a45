using System;
using System.Windows;

namespace com.ibm.team.foundation.ui.dragdrop
{
    /// <summary>
    /// A drag event of a view, handed on through DragDropServiceUtil.
    /// </summary>
    public class RTCDragEventArgs : EventArgs
    {
        /// <summary>
        /// The data formats under which views put the RTCDragObject they drag.
        /// </summary>
        public static readonly string[] DragDataFormats = { "RTCDragDataFormat", "WorkItemDragDataFormat" };

        public RTCDragEventArgs(DragEventArgs dragEventArgs, DragObjectType type)
        {
            DragEventArgs = dragEventArgs;
            Type = type;
        }

        public DragEventArgs DragEventArgs { get; private set; }

        public DragObjectType Type { get; private set; }

        /// <summary>
        /// The view of the dragged RTCDragObject; UNKNOWN when the drag carries none.
        /// </summary>
        public DragObjectSourceView DragSourceSourceView
        {
            get
            {
                foreach (string format in DragDataFormats)
                {
                    if (DragEventArgs != null && DragEventArgs.Data.GetDataPresent(format))
                    {
                        RTCDragObject dragged = DragEventArgs.Data.GetData(format) as RTCDragObject;
                        if (dragged != null)
                        {
                            return dragged.SourceView;
                        }
                    }
                }
                return DragObjectSourceView.UNKNOWN;
            }
        }
    }
}
