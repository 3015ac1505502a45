using System.Windows.Threading;
using com.ibm.team.build.data;

namespace com.ibm.team.build.ui.editors.buildresult
{
    /// <summary>
    /// Delegate to "refresh" or re-render list of build responses
    /// </summary>
    public delegate void RefreshHandler();
    
    /// <summary>
    /// Interface for the build result editor.
    /// </summary>
    public interface IBuildResultEditor
    {
        /// <summary>
        /// Adds one contribution view object to the editor's displayed build results.
        /// </summary>
        void AddBuildContributionViewObject(BuildContributionViewObject ob);
        
        /// <summary>
        /// Callers off the UI thread use this dispatcher to reach the editor.
        /// </summary>
        Dispatcher GetDispatcher();

        /// <summary>
        /// Sets the header of the tab whose key is given, e.g. while the tab fetches its data.
        /// </summary>
        void SetTabItemHeader(string key, string header);

        /// <summary>
        /// A tab (the sender) tells that it has loaded its data; the editor then shows or hides it.
        /// </summary>
        void OnTabCompletedLoadingEvent(object sender, System.EventArgs e);
    }
}
