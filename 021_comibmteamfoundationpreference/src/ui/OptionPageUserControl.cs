using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.preference.pages;

namespace com.ibm.team.foundation.preference.ui
{
    /// <summary>
    /// The content of a <see cref="TeamConcertOptionPage"/>: the page hands itself over, the
    /// control fills itself from the stored values once it is first shown, and saves them on
    /// Apply.
    /// </summary>
    public abstract class OptionPageUserControl : UserControl
    {
        protected OptionPageUserControl()
        {
            Loaded += OnFirstLoaded;
        }

        private void OnFirstLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnFirstLoaded;
            InitializeUIOnOpen();
        }

        /// <summary>
        /// Called once when the page opens, to show the stored values.
        /// </summary>
        public abstract void InitializeUIOnOpen();

        public abstract void SetOptionPage(TeamConcertOptionPage optionPage);

        /// <summary>
        /// Stores the values shown; false keeps the dialog open on the page.
        /// </summary>
        public abstract bool OnSave();
    }
}
