using System.Collections.Generic;
using System.Windows;
using com.ibm.team.build.client.wrappers;

namespace com.ibm.team.build.ui
{
    /// <summary>
    /// The dialog in which the user requests a build of a definition, as the build provider hands
    /// it out (IBuildProviderInterface.GetRequestBuild). After it closes with OK, the request
    /// command reads from it whether the build is personal and which properties were changed.
    /// </summary>
    public abstract class RequestBuild : Window
    {
        public abstract bool IsPersonalBuild();

        /// <summary>The properties added or changed for this request.</summary>
        public abstract List<BuildPropertyData> GetNewModifiedProperties();

        /// <summary>The definition's properties removed for this request.</summary>
        public abstract List<BuildPropertyData> GetRemovedProperties();
    }
}
