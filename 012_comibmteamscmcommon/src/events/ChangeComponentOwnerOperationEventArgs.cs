/*
 * Event data for moving a component to a new owner. It carries the old and new owner ids, the new
 * owner's name, whether that owner is a contributor, and an optional editor-context flag.
 */
using System;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.repository.common;

namespace com.ibm.team.scm.common.events
{
    public class ChangeComponentOwnerOperationEventArgs : EventArgs
    {
        public readonly ITeamRepository repository;
        public readonly ComponentWorkingCopy component;
        public string oldOwnerId;
        public string newOwnerId;
        public string newOwnerName;
        public bool isNewOwnerAContributor;
        public bool optionalEditorContext;

        // This is a string which either represents the project area or the team area of
        // the new owner if the new owner is a team area or project area.
        public string projectAreaForNewOwner;


        /// <summary>
        /// Chains to the full constructor with editorContext false, so callers outside an editor
        /// can omit it.
        /// </summary>
        public ChangeComponentOwnerOperationEventArgs(ITeamRepository repository, ComponentWorkingCopy component, string oldOwnerId, string newOwnerId, string newOwnerName, bool isContributor, string projectAreaForNewOwner):this(repository, component, oldOwnerId, newOwnerId, newOwnerName, isContributor, projectAreaForNewOwner, false)
        {}

        /// <summary>
        /// Stores every argument as given; nothing checks that projectAreaForNewOwner fits
        /// isContributor.
        /// </summary>
        public ChangeComponentOwnerOperationEventArgs(ITeamRepository repository, ComponentWorkingCopy component, string oldOwnerId, string newOwnerId, string newOwnerName, bool isContributor, string projectAreaForNewOwner, bool editorContext) 
        {
            this.repository = repository;
            this.component = component;
            this.oldOwnerId = oldOwnerId;
            this.newOwnerId = newOwnerId;
            this.newOwnerName = newOwnerName;
            this.isNewOwnerAContributor = isContributor;
            this.projectAreaForNewOwner = projectAreaForNewOwner;
            this.optionalEditorContext = editorContext;
        }
    }
}
