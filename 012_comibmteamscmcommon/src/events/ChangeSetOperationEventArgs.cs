/*
 * Event data naming change sets by id within one repository, with an optional context type and
 * context item id.
 */
using System;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.repository.common;
using System.Collections.Generic;

namespace com.ibm.team.scm.common.events
{
    public class ChangeSetOperationEventArgs : EventArgs
    {
        public List<string> ChangeSetIdList { get; private set; }
        public string RepositoryURL { get; private set; }
        public string ContextType { get; private set; }
        public string ContextItemId { get; private set; }

        /// <summary>
        /// Chains with both context values null.
        /// </summary>
        public ChangeSetOperationEventArgs(string repositoryURL, List<string> changeSetIdList) : this(repositoryURL, changeSetIdList, null, null) {
        }

        public ChangeSetOperationEventArgs(string repositoryURL, List<string> changeSetIdList, string contextType, string contextItemId)
        {
            RepositoryURL = repositoryURL;
            // Keeps the caller's list itself, so later edits to it show through this property.
            ChangeSetIdList=changeSetIdList;
            ContextType = contextType;
            ContextItemId = contextItemId;
        }

    }
}
