/*
 * Registers a source control options page whose content is the SourceControlOptionUI type given to
 * its TeamConcertOptionPage base.
 */
using System.Runtime.InteropServices;
using com.ibm.team.foundation.preference.pages;
using com.ibm.team.scm.ui.preferences.ui;

namespace com.ibm.team.scm.ui.preferences.pages
{
    [Guid("1CF90961-AEB5-42d9-9250-38113F526F45")]
    class SourceControlOptionPage : TeamConcertOptionPage
    {
        public SourceControlOptionPage()
            : base(typeof(SourceControlOptionUI))
        {
            
        }
    }
}
