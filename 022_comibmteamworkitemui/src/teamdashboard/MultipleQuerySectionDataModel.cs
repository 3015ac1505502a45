/*
 * Runs a list of saved work item queries for a dashboard section and turns their rows into display
 * tree items. Queries holds the inputs. ResolveConnections tries to give each input a repository
 * and project area, and RunQuery then passes each input's Repository and query id to the query
 * client. RunQuery also fills resultCache so that a returned result set can be mapped back to the
 * input that produced it. GetIndexOfColumnsFromResult finds the column positions that
 * CreateDisplayItemsFromResult needs to build the items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.navigator;


namespace com.ibm.team.workitem.ui.teamdashboard
{
    public class MultipleQuerySectionDataModel
    {
        /// <summary>
        /// Upper bound on the rows requested per query. Each request starts at row 0, so rows past
        /// this count are never asked for.
        /// </summary>
        private const int MaxResults = 1000;
        /// <summary>
        /// Set from ColumnsToFetch in the constructor and sent as the column list of every query
        /// request.
        /// </summary>
        string[] columnIds;
        
        /// <summary>
        /// Attributes requested for every query. GetPropertyIndex returns positions in this array,
        /// so reordering it changes the group-by indexes; for example, owner is at 6 and creator is
        /// at 9.
        /// </summary>
        private static string[] ColumnsToFetch = new string[] {
                "id", 
                "summary",
                "internalPriority",
                "internalSeverity",
                "workItemType", 
                "modified", 
                "owner", 
                "target", 
                "category", 
                "creator",
                "internalState",
                "foundIn",
                "internalTags"
        };

        public int RefreshInterval { get; set; }

        /// <summary>
        /// RunQuery runs these inputs in order, and its result list follows the same order.
        /// </summary>
        public WorkerThreadObservableCollection<QuerySectionInput> Queries { get; private set; }

        public bool HasQueries
        {
            get
            {
                // Returns false for a null collection as well as for an empty one.
                return !(Queries == null || Queries.Count == 0);
            }
        }

        /// <summary>
        /// Maps each result set from the latest RunQuery back to the input that produced it. It is
        /// cleared at the start of each run, so result sets from earlier runs no longer map to
        /// anything.
        /// </summary>
        private Dictionary<com.ibm.team.workitem.query.rest.dto.ResultSetDTO, QuerySectionInput> resultCache = 
            new Dictionary<ResultSetDTO, QuerySectionInput>(5);


        /// <summary>
        /// Pairs a result row with the column positions found by GetIndexOfColumnsFromResult and
        /// the id of its repository, which CreateDisplayItemsFromResult uses to look that
        /// repository up.
        /// </summary>
        public class ResultRowDTOExt
        {
            public ResultRowDTO row;
            public int indexOfSummary;
            public int indexOfWorkitemIcon;
            public int indexOfPriorityIcon;
            public string repositoryId;
        }

        public MultipleQuerySectionDataModel( int refreshInterval)
        {
            this.columnIds = MultipleQuerySectionDataModel.ColumnsToFetch;
            this.RefreshInterval = refreshInterval;
            this.Queries = new WorkerThreadObservableCollection<QuerySectionInput>();
        }

        /// <summary>
        /// Turns a grouping choice into the position of its attribute in ColumnsToFetch;
        /// NO_GROUPING and any unlisted value give -1. For example, PRIORITY looks up
        /// internalPriority and returns 2.
        /// </summary>
        internal int GetGroupByValue(QuerySectionGroupbyMenuMannager.GroupByType groupBy)
        {
            switch (groupBy)
            {
                case QuerySectionGroupbyMenuMannager.GroupByType.NO_GROUPING:
                    return -1;
                case QuerySectionGroupbyMenuMannager.GroupByType.OWNER:
                    return GetPropertyIndex( "owner");
                case QuerySectionGroupbyMenuMannager.GroupByType.PLANNED_FOR:
                    return GetPropertyIndex("target");
                case QuerySectionGroupbyMenuMannager.GroupByType.WI_TYPE:
                    return GetPropertyIndex("workItemType");
                case QuerySectionGroupbyMenuMannager.GroupByType.CREATED_BY:
                    return GetPropertyIndex("creator");
                case QuerySectionGroupbyMenuMannager.GroupByType.STATE:
                    return GetPropertyIndex("internalState");
                case QuerySectionGroupbyMenuMannager.GroupByType.PRIORITY:
                    return GetPropertyIndex("internalPriority");
                case QuerySectionGroupbyMenuMannager.GroupByType.FOUND_IN:
                    return GetPropertyIndex("foundIn");
                case QuerySectionGroupbyMenuMannager.GroupByType.SEVERITY:
                    return GetPropertyIndex("internalSeverity");
                case QuerySectionGroupbyMenuMannager.GroupByType.TAGS:
                    return GetPropertyIndex("internalTags");
                default:
                    return -1;
            }           
        }
        
        /// <summary>
        /// Does a linear, case-sensitive search using string Equals, and returns -1 when the name
        /// is not among the fetched columns.
        /// </summary>
        private static int GetPropertyIndex(string properetyName)
        {
            for (var i = 0; i < ColumnsToFetch.Length; i++)
            {
                if (ColumnsToFetch[i].Equals(properetyName))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Posts each input's query in turn for rows 0 to MaxResults with the fixed column list. It
        /// returns the result sets in the same order as Queries.
        /// </summary>
        public List<ResultSetDTO> RunQuery(IProgressMonitor monitor)
        {
            var dtoClient = QueryClient.DefaultInstance;            
            List<ResultSetDTO> results = new List<ResultSetDTO>(Queries.Count);
            // Clearing first keeps the cache in step with this run only.
            resultCache.Clear();
            ResultSetDTO resultSetDTO;
            foreach (var queryInput in Queries)
            {             
                 // Each request gets its own SubProgressMonitor over the caller's monitor, with a
                 // share of 1.
                 resultSetDTO = dtoClient.PostGetResultSetByQueryItemId(
                    0, 
                    MaxResults, 
                    queryInput.QueryItemId, 
                    this.columnIds,
                    queryInput.Repository,
                    new com.ibm.team.foundation.core.operationrunner.SubProgressMonitor(monitor, 1));
                 results.Add(resultSetDTO);
                 resultCache.Add(resultSetDTO, queryInput);                               
            }
            return results;
        }


        /// <summary>
        /// Returns the input that produced this result set in the latest RunQuery, or null if the
        /// result set is not in the cache.
        /// </summary>
        public QuerySectionInput GetQueryFromResult (com.ibm.team.workitem.query.rest.dto.ResultSetDTO result)
        {
            if (this.resultCache.ContainsKey(result))
            {
                return this.resultCache[result];
            }
            return null;
        }

        /// <summary>
        /// Returns the dictionary's live key collection, so its contents change when the next
        /// RunQuery clears and refills the cache.
        /// </summary>
        public System.Collections.Generic.ICollection<ResultSetDTO> GetCachedQueryResultsAsList()
        {
            if (this.resultCache != null)
            {
                return this.resultCache.Keys;
            }
            return null;
        }

        /// <summary>
        /// Builds one tree item per row, in row order; a null or empty list gives an empty array.
        /// </summary>
        public WorkitemDisplayTreeItem[] CreateDisplayItemsFromResult(List<ResultRowDTOExt> result)
        {
            if (result == null || result.Count == 0)
            {
                return new WorkitemDisplayTreeItem[0];
            }

            WorkitemDisplayTreeItem[] items = new WorkitemDisplayTreeItem[result.Count];
            for (var i = 0; i < result.Count; i++)
            {
                ResultRowDTO row = result[i].row;
                com.ibm.team.repository.common.ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepositoryById(result[i].repositoryId);
                // When the repository client does not know the repository id, the item is created
                // through the overload that takes no repository.
                if (repository != null)
                {
                    items[i] = WorkitemDisplayTreeItemUtil.CreateTreeItem(row, null, repository,
                                                    result[i].indexOfSummary, result[i].indexOfWorkitemIcon,
                                                    result[i].indexOfPriorityIcon);
                }
                else
                {
                    items[i] = WorkitemDisplayTreeItemUtil.CreateTreeItem(row, null,
                                                    result[i].indexOfSummary, result[i].indexOfWorkitemIcon,
                                                    result[i].indexOfPriorityIcon);
                }

            }
            return items;
        }
        

        /// <summary>
        /// Scans the result headers for the summary, type and priority attributes. Any attribute
        /// that is not found stays -1, and if one appears twice the later position wins. For
        /// headers id, summary and workItemType, the outputs are 1, 2 and -1.
        /// </summary>
        public void GetIndexOfColumnsFromResult(com.ibm.team.workitem.query.rest.dto.ResultSetDTO result, out int indexOfSummary, out int indexOfWorkitemIcon, out int indexOfPriorityIcon)
        {           
            indexOfSummary =
                indexOfWorkitemIcon = indexOfPriorityIcon = -1;

            ColumnHeaderDTO[] resultColumns = result.Headers;
            for (var columnIndex = 0; columnIndex < resultColumns.Length; columnIndex++)
            {
                ColumnHeaderDTO column = resultColumns[columnIndex];
                switch (column.AttributeId)
                { 
                    case "summary" :
                        indexOfSummary = columnIndex;
                        break;
                    case "workItemType":
                        indexOfWorkitemIcon = columnIndex;
                        break;
                    case "internalPriority":
                        indexOfPriorityIcon = columnIndex;
                        break;
                }
            }
        }

        /// <summary>
        /// Runs the monitor overload through a blocking operation runner that reports progress in
        /// the status bar of the current dispatcher.
        /// </summary>
        public bool ResolveConnections()
        {
            com.ibm.team.foundation.core.operationrunner.OperationRunner<object, bool> opRunner = new OperationRunner<object, bool>(
                            new com.ibm.team.foundation.ui.operationrunner.VsStatusbarProgressViewer(System.Windows.Threading.Dispatcher.CurrentDispatcher, string.Empty));

            // Only the completion delegate sets this value; if that delegate has not run by the
            // time Run returns, the method returns false.
            bool allConnectionsResolved = false;
            opRunner.IsBlocking = true;
            opRunner.Run(
                         delegate(object input, IProgressMonitor monitor)
            {
                return this.ResolveConnections(monitor);
            },
                         null,
                         delegate(object input, bool result, bool isCancelled, Exception error)
            {
                // The cancellation and error arguments are not examined; the result passed in is
                // taken as it is.
                allConnectionsResolved = result;
            });
            return allConnectionsResolved;
        }   

        public bool HasUnresolvedConnections()
        {
            // Returns true as soon as one input is unresolved; an empty list gives false.
            foreach (var query in this.Queries)
            {
                if (!query.IsResolved)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tries every unresolved input even after one fails, and ANDs the outcomes together.
        /// Inputs that are already resolved are skipped, and an empty list yields true.
        /// </summary>
        public bool ResolveConnections(IProgressMonitor monitor)
        {
            bool allConnectionsResolved = true;
            bool connResult;
            foreach (var query in this.Queries)
            {
                try
                {
                    if (!query.IsResolved)
                    {
                        connResult = query.TryResolveConnection(monitor);
                        allConnectionsResolved = allConnectionsResolved && connResult;
                    }
                }
                catch (Exception e)
                {
                    // A thrown exception is traced at Info level and counted as a failed
                    // resolution, and the loop goes on to the next input.
                    com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "Failed to resolve connection: " + e);
                    allConnectionsResolved = false;
                }
            }
            return allConnectionsResolved;
        }       
    }
}
