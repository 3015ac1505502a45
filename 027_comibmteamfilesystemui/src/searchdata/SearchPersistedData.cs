using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;

namespace com.ibm.team.filesystem.ui.searchdata
{
    /// <summary>
    /// Preferences that are persisted, from one execution to the next.
    /// </summary>
    class SearchPersistedData : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with an empty handler, so raising the event never needs a null check.
        /// </summary>
        protected event PropertyChangedEventHandler PropertyChanged = delegate { };
        /// <summary>
        /// Implemented explicitly, so outside code subscribes only through the
        /// INotifyPropertyChanged interface.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { PropertyChanged += value; }
            remove { PropertyChanged -= value; }
        }
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        static SearchPersistedData()
        {
            Instance = new SearchPersistedData();
        }
        private SearchPersistedData()
        {
            // The default is 10. The setter applies no range check, and it raises a change
            // notification even when the value is the same.
            MaxResults = 10;
        }

        /// <summary>
        /// Singleton instance of SearchPersistedData.
        /// </summary>
        public static SearchPersistedData Instance { get; private set; }

        private int maxResults;
        /// <summary>
        /// Maximum number of results that we allow at most.
        /// </summary>
        public int MaxResults
        {
            get { return maxResults; }
            set { maxResults = value; OnPropertyChanged("MaxResults"); }
        }
    }
}
