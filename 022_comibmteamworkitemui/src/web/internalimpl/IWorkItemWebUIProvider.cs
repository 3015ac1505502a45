using System;
using System.Windows;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.web.location;

namespace com.ibm.team.workitem.ui.web.internalimpl
{
    /// <summary>
    /// Shows work item pages of the web UI (in a web view of the IDE, or in the external browser
    /// when the preference says so), and opens work item links in the editor where it can.
    /// </summary>
    public interface IWorkItemWebUIProvider
    {
        void OpenWebURL(Uri webUrl);

        void OpenWebURL(Location location);

        void OpenWebURL(Location location, bool reuseExistingToolWndow);

        void OpenWebURL(ResourceLocation location, ProjectAreaWorkingCopy projectArea);

        void OpenWebURL(ResourceLocation location, ProjectAreaWorkingCopy projectArea, bool reuseExistingToolWndow);

        /// <summary>True when the URL is one of a repository the IDE knows.</summary>
        bool OpenUrl_CanOpenUrl(string navUri);

        bool OpenUrl_OpenUrl(DependencyObject dependencyObject, string uriString);

        void HandleOpeningUriLink(DependencyObject dependencyObject, ITeamRepository repository, Uri navUri);
    }
}
