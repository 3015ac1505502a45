/*
 * Holds one delivery target, a repository URL plus a target workspace id, together with the
 * outgoing change sets that flow to it and the process data that FlowTargetAnalyzer fills in
 * later. Entries are identified by Key, so grouping code can merge change sets headed to the same
 * target.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.dilemma;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.data;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.process.client;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;

namespace com.ibm.team.filesystem.ui.advicehandlers
{
    internal class FlowTargetData
    {
        /// <summary>
        /// Matched against the workspace owner's type name to decide how the owning project area is
        /// resolved.
        /// </summary>
        public const String TEAM_AREA = "com.ibm.team.process.TeamArea";
        public const String PROJECT_AREA = "com.ibm.team.process.ProjectArea";

        private readonly List<TreeItem> outgoingChangesets;
        
        public FlowTargetData(String repoURL, String targetWorkspace)
        {
            RepositoryURL = repoURL;
            TargetWorkspaceID = targetWorkspace;
            outgoingChangesets = new List<TreeItem>(1);
        }

        public String RepositoryURL { get; private set; }

        public String TargetWorkspaceID { get; private set; }

        /// <summary>
        /// The analyzer sets this only for stream targets; it stays null otherwise.
        /// </summary>
        public String PreCondtionXML { get; set; }

        public String ProjectAreaId { get; set; }

        public String ProjectAreaName { get; set; }

        /// <summary>
        /// Returns the internal list itself, so changes made by callers affect this entry.
        /// </summary>
        public List<TreeItem> GetChangeSets()
        {
            return outgoingChangesets;
        }

        public void AddChangeSet(TreeItem changeSet)
        {
            outgoingChangesets.Add(changeSet);
        }

        public String Key
        {
            get
            {
                // Plain concatenation with no separator between the two parts.
                return RepositoryURL + TargetWorkspaceID;
            }
        }


    }
}
