/*
 * Event data for adding a snapshot's baselined components to a workspace in an editor, with the
 * repository, replace flag and events key.
 */
using System;
using com.ibm.team.repository.common;
using System.Collections.Generic;
using com.ibm.team.filesystem.rest.client.core;

namespace com.ibm.team.scm.common.events
{
    public class AddSnapshotInEditorEventArgs : EventArgs
    {
        public readonly BasicWorkspaceDetails workspace;
        public readonly ITeamRepository repository;
        public readonly List<BaselinedComponent> baselinedComponents = new List<BaselinedComponent>();
        //CSCsz56644 - OPenbaselineSetCommand need to pass the eventsKey while calling the ScmServiceOperation 
        public String eventsKey;
        public bool replace;

        public AddSnapshotInEditorEventArgs(ITeamRepository repository, BasicWorkspaceDetails workspace, List<BaselinedComponent> components, bool replace, String eventsKey)
        {
            this.repository = repository;
            this.workspace = workspace;
            // Copies the elements, so later changes to the caller's list do not show here; a null
            // list throws an ArgumentNullException.
            this.baselinedComponents.AddRange(components);
            this.eventsKey = eventsKey;
            this.replace = replace;
        }
    }
}
