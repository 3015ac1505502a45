using System.Runtime.InteropServices;
using com.ibm.team.foundation.preference.ui;

namespace com.ibm.team.foundation.preference.pages
{
    /// <summary>
    /// The general page (show alerts, enable current work, clear history), shown through
    /// GeneralOptionUI beside the web browser page.
    /// </summary>
    [Guid("86DEC912-D719-4DB5-BFCB-2E19ABA65DE1")]
    public class GeneralOptionPage : TeamConcertOptionPage
    {
        public GeneralOptionPage() : base(typeof(GeneralOptionUI))
        {
        }
    }
}
