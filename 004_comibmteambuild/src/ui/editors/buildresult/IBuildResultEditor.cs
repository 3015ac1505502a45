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
    }
}
