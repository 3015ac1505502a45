/*
 * Event data for adding one baselined component in an editor. The constructor wraps the baseline,
 * component id and name in a new BaselinedComponent, and keeps the repository URI, target
 * workspace, replace flag and events key beside it.
 */
using System;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.repository.common;

namespace com.ibm.team.scm.common.events
{
    public class AddBaselinedComponentInEditorEventArgs : EventArgs
    {
        public readonly BasicWorkspaceDetails workspace;
        public readonly string repositoryUri;
        public readonly BaselinedComponent baselinedComponent;
        private string componentId;
        private string componentName;
        public bool replace;
        public String eventsKey;
        public AddBaselinedComponentInEditorEventArgs(string repositoryUri, BasicWorkspaceDetails workspace, BaselineDTO baseline, String componentId, String componentName , bool replace, string eventsKey)
        {
            this.repositoryUri = repositoryUri;
            this.workspace = workspace;
            // Uses the string constructor, so no Component object is needed.
            this.baselinedComponent = new BaselinedComponent(baseline, componentId, componentName);
            this.replace = replace;
            this.eventsKey = eventsKey;
        }
    }
}
