/*
 * Base class for combo-box entries that notify bindings when their icon changes. It implements
 * INotifyPropertyChanged by forwarding to a protected event, and by default shows an entry's
 * ToString() text as its display name.
 */
using System.ComponentModel;

namespace com.ibm.team.filesystem.ui.searchdata
{
    public class ComboData : INotifyPropertyChanged
    {
        private string icon;

        #region INotifyPropertyChanged members
        /// <summary>
        /// Kept protected so only subclasses raise it; the explicit interface event below forwards
        /// subscriptions here, so INotifyPropertyChanged listeners still receive it.
        /// </summary>
        protected event PropertyChangedEventHandler PropertyChanged;

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { PropertyChanged += value; }
            remove { PropertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so the check avoids a null invocation.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public string Icon
        {
            get
            {
                return icon;
            }
            set
            {
                icon = value;
                // Raised on every assignment, even when the value is unchanged.
                OnPropertyChanged("Icon");
            }
        }

        public string DisplayName
        {
            get
            {
                return ToString();
            }
        }
    }
}
