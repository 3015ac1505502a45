using System.Diagnostics;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.workitem.ui
{
    /// <summary>
    /// Loads, at the start of a part, the menu contributions that other parts add to its
    /// elements (the MenuContributionExtensions of the loaded assemblies, see
    /// MenuContributionRegistry), so that those that listen to events do so from the start.
    /// </summary>
    public class MenuContributionsInitializer
    {
        private readonly string extensionId;

        /// <param name="extensionId">The name of the part's extension point (e.g. "WorkItem"), for the trace.</param>
        public MenuContributionsInitializer(string extensionId)
        {
            this.extensionId = extensionId;
        }

        public void GetMenuContributions()
        {
            RTCTrace.Msg(TraceLevel.Verbose, "Loading the menu contributions of " + extensionId);
            MenuContributionRegistry.INSTANCE.LoadContributions();
        }
    }
}
