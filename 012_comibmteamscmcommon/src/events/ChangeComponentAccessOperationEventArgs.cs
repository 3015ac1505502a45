/*
 * Event data for changing a component's visibility: the repository, the component, the new
 * visibility value and an optional project area.
 */
using System;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.repository.common;

namespace com.ibm.team.scm.common.events
{
    public class ChangeComponentAccessOperationEventArgs : EventArgs
    {
        public readonly ITeamRepository repository;
        public readonly ComponentWorkingCopy component;
        public String newVisibility;
        public string newProjectAreaVisibility; //Optional

        public ChangeComponentAccessOperationEventArgs(ITeamRepository repository, ComponentWorkingCopy component, String newVisibility, string newProjectAreaVisibility)
        {
            this.repository = repository;
            this.component = component;
            this.newVisibility = newVisibility;
            this.newProjectAreaVisibility = newProjectAreaVisibility;
        }
    }
}
