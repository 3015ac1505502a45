/*
 * Bindable toolbar state that is read live from the history view. Each getter queries the view, so
 * bound UI learns of a change only when NotifyInputChanged raises it.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace com.ibm.team.scm.ui.historyview.view
{
    /// <summary>
    /// This class provides the properties for the toolbar UI element of the history view.
    /// The bool properties determine toolbar UI element enablement
    /// </summary>
    public class HistoryViewToolBarProperties : INotifyPropertyChanged
    {
        private readonly HistoryView historyView;

        public bool CanShowChangeSetHistory
        {
            get
            {
                return historyView.CanShowChangeSetHistory();
            }
        }

        /// <summary>
        /// Call this after the view's input or history state changes. IsChangeSetHistoryShown gets
        /// no notification of its own; its effect reaches the UI only through the icon property.
        /// </summary>
        public void NotifyInputChanged()
        {
            OnPropertyChanged("CanShowChangeSetHistory");
            OnPropertyChanged("ShowChangeSetHistoryMenuIcon");
        }

        public bool IsChangeSetHistoryShown
        {
            get
            {
                return historyView.ChangeSetHistoryProvider != null && historyView.IsChangeSetHistoryShown;
            }
        }

        /// <summary>
        /// Returns the checked image only when history can be shown and is shown. Otherwise it
        /// returns null, which leaves the menu item without a check mark.
        /// </summary>
        public ImageSource ShowChangeSetHistoryMenuIcon
        {
            get
            {
                if (CanShowChangeSetHistory && IsChangeSetHistoryShown)
                {
                    return ImagePool.GetImageSource("checked.gif", "Objects/");
                }

                return null;
            }
        }
        public HistoryViewToolBarProperties(HistoryView historyView)
        {
            this.historyView = historyView;
        }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
