/*
 * Wraps one intermediate change-set state node for display, exposing its ids, a localized type
 * label, a date label and presentation state. Deletion details are not read from the node. Callers
 * set them, and once IsContentDeleted is set the type label gains the deleter and date, the text
 * turns gray and the item reports itself disabled. All items share two frozen static brushes.
 */
using System;
using System.Diagnostics;
using System.Windows.Media;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.ui.historyview.merges;

namespace com.ibm.team.scm.ui.historyview.view
{
    #region INTERMEDIATE CHANGE SET STATE VIEW ITEM

    public class IntermediateChangeSetStateViewItem : System.ComponentModel.INotifyPropertyChanged
    {
        #region DATA MEMBERS

        private readonly ScmIntermediateChangeNode input;
        private static System.Windows.Media.SolidColorBrush GrayBrush;
        private static System.Windows.Media.SolidColorBrush BlackBrush;
        #endregion
        #region CONSTRUTORS
        /// <summary>
        /// Frozen brushes are immutable, so one instance can serve every item and can be used on
        /// threads other than the one that created it. The CanFreeze check skips freezing a brush
        /// that cannot be frozen.
        /// </summary>
        static IntermediateChangeSetStateViewItem()
        {
            GrayBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
            if (GrayBrush.CanFreeze)
            {
                GrayBrush.Freeze();
            }
            BlackBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            if (BlackBrush.CanFreeze)
            {
                BlackBrush.Freeze();
            }
        }
        /// <summary>
        /// The node is stored as given, and properties such as ChangeSetId and Type dereference it
        /// without a null check.
        /// </summary>
        public IntermediateChangeSetStateViewItem(ScmIntermediateChangeNode input, int index)
        {
            this.input = input;
            this.Index = index;
        }
        #endregion
        #region PROPERTIES
        public ScmIntermediateChangeNode MergeEntry
        {
            get
            {
                return input;
            }
        }

        public String ChangeSetId
        {
            get
            {
                return input.ChangeSetId;
            }
        }
        public String ChangeSetStateId
        {
            get
            {
                return input.StateId;
            }
        }

        /// <summary>
        /// For deleted content, the label is placed in the DeletedStateLabel format with the
        /// deleter's name and the formatted deletion date. That date is empty when the stamp is
        /// negative or cannot be formatted.
        /// </summary>
        public String Type
        {
            get
            {
                String typeLabel = this.GetLabelForType(input.Type);
                if (IsContentDeleted)
                {
                    return String.Format(ScmUIHistoryViewResources.DeletedStateLabel, typeLabel, DeletedByContributorName, FormattedDeletedOnDateLabel());
                }
                return typeLabel;
            }
        }

        public String Date
        {
            get
            {
                return DateLabelProvider.GetDateLabel(Convert.ToDateTime(input.Date));
            }
        }

        public bool IsContentDeleted
        {
            get;
            set;
        }

        public String DeletedByContributorName
        {
            get;
            set;
        }

        /// <summary>
        /// Milliseconds since the Unix epoch; FormattedDeletedOnDateLabel divides by 1000 to get
        /// seconds.
        /// </summary>
        public Int64 DeletedOnDateTimeStamp
        {
            get;
            set;
        }

        /// <summary>
        /// A negative stamp skips formatting and returns an empty string. Otherwise the stamp is
        /// divided by 1000.0, keeping fractional seconds, and added to the epoch. ToLocalTime
        /// treats the epoch's unspecified kind as UTC. Example: 90000000 gives 90000 seconds, one
        /// day and one hour past the epoch in UTC, shown in the long-date, short-time pattern. A
        /// stamp too large for DateTime makes AddSeconds throw; the exception is traced at Info
        /// level and an empty string is returned.
        /// </summary>
        public String FormattedDeletedOnDateLabel()
        {
            if (DeletedOnDateTimeStamp >= 0)
            {
                try
                {
                    DateTime EPOCH = new DateTime(1970, 01, 01);
                    DateTime timeStampDate = EPOCH.AddSeconds(DeletedOnDateTimeStamp / 1000d).ToLocalTime();
                    return String.Format("{0:f}", timeStampDate);
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(TraceLevel.Info, "Failed to format DeletedOnDateLabel: " + DeletedOnDateTimeStamp + ":" + e);
                }
            }
            return String.Empty;
        }

        public System.Windows.Media.SolidColorBrush FontColor
        {
            get
            {
                if (IsContentDeleted)
                {
                    return GrayBrush;
                }
                return BlackBrush;
            }
        }
        public bool IsEnabled
        {
            get
            {
                return !IsContentDeleted;
            }
        }
        public int Index
        {
            get;
            private set;
        }
        #endregion
        #region METHODS
        /// <summary>
        /// Compares against the NodeType values as ints, so the node's Type must use the same
        /// numbering. Any value outside 0 to 7 yields an empty label.
        /// </summary>
        private String GetLabelForType(int type)
        {
            switch (type)
            {
                case ((int)NodeType.BEFORE): return ScmUIHistoryViewResources.ChangeSetState_Initial;
                case ((int)NodeType.AFTER): return ScmUIHistoryViewResources.ChangeSetState_Modified;
                case ((int)NodeType.MERGE): return ScmUIHistoryViewResources.ChangeSetState_Proposed;
                case ((int)NodeType.UNDO): return ScmUIHistoryViewResources.ChangeSetState_Undo;
                case ((int)NodeType.DELETE): return ScmUIHistoryViewResources.ChangeSetState_Delete;
                case ((int)NodeType.ADDITION): return ScmUIHistoryViewResources.ChangeSetState_Addition;
                case ((int)NodeType.RENAME): return ScmUIHistoryViewResources.ChangeSetState_Rename;
                case ((int)NodeType.MOVE): return ScmUIHistoryViewResources.ChangeSetState_Move;
                default: return String.Empty;
            }
        }
        #endregion

        #region INOTIFY PROPERTY CHANGEED IMPLEMENTATION
        /// <summary>
        /// The event is protected, and outside subscribers reach it only through the explicit
        /// interface implementation, which forwards add and remove to it.
        /// </summary>
        protected event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        event System.ComponentModel.PropertyChangedEventHandler System.ComponentModel.INotifyPropertyChanged.PropertyChanged
        {
            add { this.PropertyChanged += value; }
            remove { this.PropertyChanged -= value; }
        }
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
    #endregion
}
