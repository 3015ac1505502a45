using System;
using System.Collections.Generic;

namespace com.ibm.team.process.ui.teamadvisor.events
{
    /// <summary>
    /// An action offered on a team advisor notice; it gets the repository URI and the notice's
    /// data.
    /// </summary>
    public delegate void AdviseAction(String repositoryURI, String xmlData);

    /// <summary>
    /// Asks the listeners which actions they offer on a notice: each adds its actions to
    /// ActionInfo.
    /// </summary>
    public class AdviseActionEventArgs : EventArgs
    {
        /// <summary>
        /// An action's label and what it runs.
        /// </summary>
        public class ActionData
        {
            public ActionData(String label, AdviseAction action)
            {
                Label = label;
                Action = action;
            }

            public String Label { get; private set; }

            public AdviseAction Action { get; private set; }
        }

        public AdviseActionEventArgs(String repositoryURI, String data)
        {
            RepositoryURI = repositoryURI;
            Data = data;
            ActionInfo = new List<ActionData>();
        }

        public String RepositoryURI { get; private set; }

        /// <summary>
        /// The notice's data (XML).
        /// </summary>
        public String Data { get; private set; }

        public List<ActionData> ActionInfo { get; private set; }
    }

    /// <summary>
    /// The team advisor's events: when it shows a notice it raises NewActionAdvises, so that the
    /// parts that know the notice's kind offer their actions on it.
    /// </summary>
    public class TeamAdvisorEventMediator
    {
        private static readonly TeamAdvisorEventMediator instance = new TeamAdvisorEventMediator();

        public static TeamAdvisorEventMediator DefaultInstance
        {
            get { return instance; }
        }

        public event EventHandler<AdviseActionEventArgs> NewActionAdvises;

        /// <summary>
        /// Collects the actions the listeners offer on the notice.
        /// </summary>
        public List<AdviseActionEventArgs.ActionData> OnNewActionAdvises(object sender, String repositoryURI, String data)
        {
            AdviseActionEventArgs args = new AdviseActionEventArgs(repositoryURI, data);
            EventHandler<AdviseActionEventArgs> handlers = NewActionAdvises;
            if (handlers != null)
            {
                handlers(sender, args);
            }
            return args.ActionInfo;
        }
    }
}
