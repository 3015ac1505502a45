/*
 * Row model for the history view, holding the display values of one change set or baseline entry
 * and raising PropertyChanged so bound UI refreshes. Most setters store the value and then raise a
 * notification under the property's own name. IsCurrent and Wrapper are plain auto-properties and
 * raise nothing. FontStyle and ToolTip are recomputed on every read. Setting ToolTipChanged raises
 * a notification for ToolTip, so bindings fetch the tooltip again from the wrapper. The event is
 * protected and reaches outside subscribers only through the explicit INotifyPropertyChanged
 * implementation.
 */
using System;
using System.ComponentModel;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.historyview.view
{
    public class HistoryViewItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the notifying properties below; writing them directly would skip the
        /// notification.
        /// </summary>
        private ScmHistoryEntry mergeEntry;
        private String comment;
        private Uri commentImage;
        private String creator;
        private String creationTime;

        private bool isSelected;

        private bool tooltipChanged;

        public ScmHistoryEntry MergeEntry
        {
            get
            {
                return this.mergeEntry;
            }

            set
            {
                this.mergeEntry = value;
                OnPropertyChanged("MergeEntry");
            }
        }

        /// <summary>
        /// The comment
        /// </summary>
        public String Comment
        {
            get
            {
                return this.comment;
            }

            set
            {
                this.comment = value;
                OnPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// The icon to be shown
        /// </summary>
        public Uri CommentImage
        {
            get
            {
                return this.commentImage;
            }

            set
            {
                this.commentImage = value;
                OnPropertyChanged("CommentImage");
            }
        }

        /// <summary>
        /// The creator
        /// </summary>
        public String Creator
        {
            get
            {
                return this.creator;
            }

            set
            {
                this.creator = value;
                OnPropertyChanged("Creator");
            }
        }

        /// <summary>
        /// The creation time
        /// </summary>
        public String CreationTime
        {
            get
            {
                return this.creationTime;
            }

            set
            {
                this.creationTime = value;
                OnPropertyChanged("CreationTime");
            }
        }

        /// <summary>
        /// Setting IsCurrent raises no notification, so a bound FontStyle is only re-read when
        /// something else refreshes the binding.
        /// </summary>
        public bool IsCurrent { get; set; }

        /// <summary>
        /// Computed from IsCurrent on each read and returned as a string, "Bold" or "Normal", for
        /// binding.
        /// </summary>
        public String FontStyle
        {
            get
            {
                if (IsCurrent)
                {
                    return "Bold";
                }
                else
                {
                    return "Normal";
                }
            }
        }

        /// <summary>
        /// True if the row is selected
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// The wrapper. It can be either a change set or a baseline
        /// </summary>
        public Wrapper Wrapper { get; set; }

        /// <summary>
        /// True if the tooltip needs to be recalculated
        /// </summary>
        public bool ToolTipChanged
        {
            get
            {
                return tooltipChanged;
            }

            // The notification names ToolTip, not ToolTipChanged, so bindings re-read ToolTip. The
            // stored flag is only handed back by the getter.
            set
            {
                tooltipChanged = value;
                OnPropertyChanged("ToolTip");
            }
        }

        /// <summary>
        /// Nothing is cached; every read asks ChangeSetUtil to build the text from the current
        /// Wrapper.
        /// </summary>
        public String ToolTip
        {
            get
            {
                return ChangeSetUtil.GetToolTip(Wrapper);
            }
        }

        /// <summary>
        /// Protected, so outside code subscribes through the interface event below.
        /// </summary>
        protected event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Action to fire PropertyChanged event for the given propertyName
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        private void OnPropertyChanged(String propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region INotifyPropertyChanged members

        /// <summary>
        /// Forwards add and remove to the protected event, so a subscriber must hold the item as
        /// INotifyPropertyChanged to attach.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                PropertyChanged += value;
            }
            remove
            {
                PropertyChanged -= value;
            }
        }

        #endregion
    }
}
