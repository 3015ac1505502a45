using System;
using System.Windows.Threading;
using com.ibm.team.process.common;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.ui.query.webui
{
    /// <summary>
    /// A saved query that was created, renamed or deleted, with the project area it belongs to
    /// and the dispatcher of the view that changed it.
    /// </summary>
    public class QueryChangeEventArgs : EventArgs
    {
        public QueryChangeEventArgs(ProjectAreaWorkingCopy projectArea, QueryDTO query, Dispatcher dispatcher)
        {
            ProjectArea = projectArea;
            Query = query;
            Dispatcher = dispatcher;
        }

        public ProjectAreaWorkingCopy ProjectArea { get; private set; }

        public QueryDTO Query { get; private set; }

        public Dispatcher Dispatcher { get; private set; }
    }
}

namespace com.ibm.team.workitem.ui.workitemhistory.events
{
    using com.ibm.team.workitem.ui.query.webui;

    /// <summary>
    /// The query events: the query editor raises them when it saves a new query or renames one,
    /// the delete command when a saved query is deleted.
    /// </summary>
    public partial class WorkItemEventMediator
    {
        public event EventHandler<QueryChangeEventArgs> NewQueryCreatedEvent;

        public event EventHandler<QueryChangeEventArgs> QueryTitleChangedEvent;

        public event EventHandler<QueryChangeEventArgs> QueryDeletedEvent;

        public void RaiseOnNewQueryCreatedEvent(object sender, QueryChangeEventArgs e)
        {
            EventHandler<QueryChangeEventArgs> handler = NewQueryCreatedEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public void RaiseOnQueryTitleChangedEvent(object sender, QueryChangeEventArgs e)
        {
            EventHandler<QueryChangeEventArgs> handler = QueryTitleChangedEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public void RaiseOnQueryDeletedEvent(object sender, QueryChangeEventArgs e)
        {
            EventHandler<QueryChangeEventArgs> handler = QueryDeletedEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
