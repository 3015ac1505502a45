using System.Windows;

namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// A part that can open some URLs inside the IDE (in an editor or view) instead of the
    /// browser.
    /// </summary>
    public interface IOpenUrlListener
    {
        bool CanOpen(string url);

        /// <summary>
        /// True when the URL was opened.
        /// </summary>
        bool Open(DependencyObject dependencyObject, string url);
    }
}
