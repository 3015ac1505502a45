/*
 * Event data for adding components from a seed workspace into a target workspace in an editor. The
 * constructor copies the selected components into its own list and keeps the replace flag and
 * events key.
 */
using System;
using com.ibm.team.repository.common;
using System.Collections.Generic;

namespace com.ibm.team.scm.common.events
{
    public class AddWorkspaceComponentsInEditorEventArgs : EventArgs
    {
        public readonly BasicWorkspaceDetails workspace;
        public readonly ITeamRepository repository;
        public List<ComponentWorkingCopy> selectedComponents = new List<ComponentWorkingCopy>();
        public readonly BasicWorkspaceDetails seedWorkspace;
        //CSCsz56644 - AddWorkspaceComponents need to pass the eventsKey while calling the ScmServiceOperation 
        public string eventsKey;
        public bool replace;

        public AddWorkspaceComponentsInEditorEventArgs(ITeamRepository repository, BasicWorkspaceDetails workspace, BasicWorkspaceDetails seedWorkspace, List<ComponentWorkingCopy> components, bool replace, String eventsKey)
        {
            this.repository = repository;
            this.workspace = workspace;
            this.seedWorkspace = seedWorkspace;
            // An empty list skips the copy and leaves the field's own empty list. Reading Count
            // means a null list throws here.
            if (components.Count != 0)
            {
                this.selectedComponents.AddRange(components);
            }
            this.replace = replace;
            this.eventsKey = eventsKey;
            
        }

    }
}
