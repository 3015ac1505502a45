/*
 * Event data for an operation on components in a workspace, given either as full component working
 * copies or as bare ids. Two constructor pairs cover the two forms; each short constructor passes
 * editorContext false.
 */
using System;
using com.ibm.team.repository.common;
using System.Collections.Generic;

namespace com.ibm.team.scm.common.events
{
    public class ComponentOperationEventArgs : EventArgs
    {
        public readonly List<ComponentWorkingCopy> components = new List<ComponentWorkingCopy>();
        public readonly List<string> componentIds = new List<string>();
        public readonly Workspace workspace;
        public readonly ITeamRepository repository;
        public bool IdsOnly;
        public bool optionalEditorContext;

        public ComponentOperationEventArgs(ITeamRepository repository, Workspace workspace, List<ComponentWorkingCopy> components):this(repository, workspace, components, false) {
        }

        public ComponentOperationEventArgs(ITeamRepository repository, Workspace workspace, List<ComponentWorkingCopy> components, bool editorContext)
        {
            this.repository=repository;
            this.workspace = workspace;
            // A null list keeps the empty default. A non-null list is stored by reference, so the
            // caller's later changes show here.
            if (components != null)
            {
                this.components = components;
            }
            this.optionalEditorContext = editorContext;
        }

        public ComponentOperationEventArgs(ITeamRepository repository, Workspace workspace, List<string> componentIds): this(repository, workspace, componentIds, false)
        {
        }

        public ComponentOperationEventArgs(ITeamRepository repository, Workspace workspace, List<string> componentIds, bool editorContext)
        {
            this.repository = repository;
            // Marks that only componentIds is filled and components stays empty; the working-copy
            // constructors leave it false.
            this.IdsOnly = true;
            this.workspace = workspace;
            if (componentIds != null)
            {
                this.componentIds = componentIds;
            }
            this.optionalEditorContext = editorContext;
        }
    }
}
