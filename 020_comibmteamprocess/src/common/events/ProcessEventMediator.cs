using System;
using System.Collections.Generic;

namespace com.ibm.team.process.common.events
{
    /// <summary>
    /// The project areas that a process event is about.
    /// </summary>
    public class ProjectAreaOperationEventArgs : EventArgs
    {
        private readonly List<ProjectAreaWorkingCopy> projectAreas;

        public ProjectAreaOperationEventArgs(List<ProjectAreaWorkingCopy> projectAreas)
        {
            this.projectAreas = projectAreas;
        }

        public List<ProjectAreaWorkingCopy> GetProjectAreas()
        {
            return projectAreas;
        }
    }

    /// <summary>
    /// Tells listeners when the user connects to or disconnects from project areas, and when the
    /// connected project areas of a repository come and go with its login.
    /// </summary>
    public interface IProcessEventMediator
    {
        event EventHandler<ProjectAreaOperationEventArgs> ProjectAreasConnected;
        event EventHandler<ProjectAreaOperationEventArgs> ProjectAreaDisconnected;
        event EventHandler<ProjectAreaOperationEventArgs> ProjectAreasLoggedIn;
        event EventHandler<ProjectAreaOperationEventArgs> ProjectAreaLoggedOut;
        event EventHandler<ProjectAreaOperationEventArgs> ProjectAreasRefreshed;
    }

    /// <summary>
    /// The process-wide mediator; the process client raises its events.
    /// </summary>
    public class ProcessEventMediator : IProcessEventMediator
    {
        private static readonly ProcessEventMediator instance = new ProcessEventMediator();

        public static ProcessEventMediator DefaultInstance
        {
            get { return instance; }
        }

        public event EventHandler<ProjectAreaOperationEventArgs> ProjectAreasConnected;
        public event EventHandler<ProjectAreaOperationEventArgs> ProjectAreaDisconnected;
        public event EventHandler<ProjectAreaOperationEventArgs> ProjectAreasLoggedIn;
        public event EventHandler<ProjectAreaOperationEventArgs> ProjectAreaLoggedOut;
        public event EventHandler<ProjectAreaOperationEventArgs> ProjectAreasRefreshed;

        public void OnProjectAreasConnected(List<ProjectAreaWorkingCopy> projectAreas) { Raise(ProjectAreasConnected, projectAreas); }
        public void OnProjectAreaDisconnected(List<ProjectAreaWorkingCopy> projectAreas) { Raise(ProjectAreaDisconnected, projectAreas); }
        public void OnProjectAreasLoggedIn(List<ProjectAreaWorkingCopy> projectAreas) { Raise(ProjectAreasLoggedIn, projectAreas); }
        public void OnProjectAreaLoggedOut(List<ProjectAreaWorkingCopy> projectAreas) { Raise(ProjectAreaLoggedOut, projectAreas); }
        public void OnProjectAreasRefreshed(List<ProjectAreaWorkingCopy> projectAreas) { Raise(ProjectAreasRefreshed, projectAreas); }

        /// <summary>
        /// An empty list tells nothing, so no event is raised for it.
        /// </summary>
        private void Raise(EventHandler<ProjectAreaOperationEventArgs> handler, List<ProjectAreaWorkingCopy> projectAreas)
        {
            if (handler != null && projectAreas.Count > 0)
            {
                handler(this, new ProjectAreaOperationEventArgs(projectAreas));
            }
        }
    }
}
