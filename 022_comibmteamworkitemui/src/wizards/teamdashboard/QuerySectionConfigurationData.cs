/*
 * Holds the settings the query section wizard edits: the list of query inputs, a refresh interval,
 * a section name, and the finished and dirty flags. One constructor copies the caller's query list
 * into a new collection, so wizard pages can add, remove and reorder items without changing the
 * caller's list. `IsAnyConnectionUnresolved` finds the first query whose repository is missing or
 * not logged in.
 */
using System;
using System.Linq;
using com.ibm.team.foundation.ui;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.teamdashboard;

namespace com.ibm.team.workitem.ui.wizards.teamdashboard
{
    public class QuerySectionConfigurationData
    {
        public WorkerThreadObservableCollection<QuerySectionInput> Queries { get; private set; }

        public int RefreshInterval { get; set; }

        public String SectionName { get; set; }

        public Boolean IsFinished { get; set; }

        public Boolean IsDirtyBitSet { get; set; }

        /// <summary>
        /// The `this()` call already creates `Queries`, and a new collection is assigned again
        /// before copying. The copy is shallow: the collections are separate, but the
        /// `QuerySectionInput` objects themselves are shared.
        /// </summary>
        public QuerySectionConfigurationData(WorkerThreadObservableCollection<QuerySectionInput> queries, int refreshInterval, string sectionName)
            : this()
        {
            this.Queries = new WorkerThreadObservableCollection<QuerySectionInput>();
            CreateShallowCopy(queries, this.Queries);
            RefreshInterval = refreshInterval;
            SectionName = sectionName;
        }

        public QuerySectionConfigurationData()
        {
            this.Queries = new WorkerThreadObservableCollection<QuerySectionInput>();
        }

        //Copies the contents from source to target.QuerySectiondata performs a shallow copy
        public void CreateShallowCopy(WorkerThreadObservableCollection<QuerySectionInput> source,
            WorkerThreadObservableCollection<QuerySectionInput> target)
        {
            // Items are appended in source order, and the target is not cleared first. A null
            // `source` throws a `NullReferenceException` from the `foreach`.
            foreach (QuerySectionInput input in source)
            {
                target.Add(input);
            }
        }

        public Boolean IsAnyConnectionUnresolved(out ITeamRepository repository, out String repositoryUri)
        {
            repository = null;
            repositoryUri = null;
            foreach (QuerySectionInput input in this.Queries)
            {
                // Resolved inputs are skipped. An unresolved input counts only when it has no
                // repository, or one not in `STATE_LOGGED_IN`.
                if (!input.IsResolved)
                {
                    repositoryUri = input.RepositoryUri;
                    if (input.Repository == null)
                    {
                        return true;
                    }
                    else
                    {
                        // An unresolved input whose repository is logged in does not stop the
                        // search, but its values stay in the out parameters. When the method
                        // returns false, the out values may still hold that input's URI and
                        // repository, so only the return value says whether anything is
                        // unresolved.
                        repository = input.Repository;
                        if (repository.State != TeamRepositoryState.STATE_LOGGED_IN)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
