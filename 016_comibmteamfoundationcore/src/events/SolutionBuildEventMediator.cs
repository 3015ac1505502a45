using System;
using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.foundation.core.events
{
    /// <summary>
    /// A build of the solution that the IDE finished.
    /// </summary>
    public class BuildEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Tells the parts of the client that the IDE finished building the solution: it listens to
    /// the IDE's build events from the first time it is asked for.
    /// </summary>
    public class SolutionBuildEventMediator
    {
        private static SolutionBuildEventMediator instance;

        // The IDE raises its events only while this object is referenced.
        private BuildEvents buildEvents;

        public static SolutionBuildEventMediator DefaultInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SolutionBuildEventMediator();
                    DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                    if (dte != null)
                    {
                        instance.buildEvents = dte.Events.BuildEvents;
                        instance.buildEvents.OnBuildDone += instance.OnBuildDone;
                    }
                }
                return instance;
            }
        }

        public event EventHandler<BuildEventArgs> BuildDone;

        public void OnBuildDone(vsBuildScope scope, vsBuildAction action)
        {
            EventHandler<BuildEventArgs> handler = BuildDone;
            if (handler != null)
            {
                handler(this, new BuildEventArgs());
            }
        }
    }
}
