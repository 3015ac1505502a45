/*
 * Collects the pending edits from a component editor, one list per kind of change: baselined
 * components to add, deletions, renames, components from another workspace, owner changes and new
 * component names. Each list is created empty and exposed through a getter-only property, so
 * callers fill these lists but cannot replace them.
 */
using System.Collections.Generic;

namespace com.ibm.team.scm.common.editors
{
    public class ComponentEditChanges
    {
        private List<BaselinedComponent> baselinedComponentsToBeAdded = new List<BaselinedComponent>();
        private List<ComponentWorkingCopy> componentsToBeDeleted = new List<ComponentWorkingCopy>();
        private List<ComponentWorkingCopy> renamedComponents = new List<ComponentWorkingCopy>();
        private List<ComponentWorkingCopy> componentsToBeAddedFromAnotherWorkspace = new List<ComponentWorkingCopy>();
        private List<ComponentOwnerChange> componentsThatChangedOwner = new List<ComponentOwnerChange>();
        private List<string> newComponents = new List<string>();

        public ComponentEditChanges()
        {
            // Callers set this flag themselves; adding to the lists never sets it.
            ComponentChangesPresent = false;
        }

        public List<BaselinedComponent> BaselinedComponentsToBeAdded
        {
            get
            {
                return baselinedComponentsToBeAdded;
            }
        }

        public List<ComponentWorkingCopy> ComponentsToBeDeleted
        {
            get
            {
                return componentsToBeDeleted;
            }
        }

        public List<ComponentWorkingCopy> RenamedComponents
        {
            get
            {
                return renamedComponents;
            }
        }

        public List<ComponentWorkingCopy> ComponentsToBeAddedFromAnotherWorkspace
        {
            get
            {
                return componentsToBeAddedFromAnotherWorkspace;
            }
        }

        public List<ComponentOwnerChange> ComponentsThatChangedOwner
        {
            get
            {
                return componentsThatChangedOwner;
            }
        }

        /// <summary>
        /// Holds strings, unlike the other lists, which hold component objects.
        /// </summary>
        public List<string> NewComponents
        {
            get
            {
                return newComponents;
            }
        }

        public bool ComponentChangesPresent { get; set; }
    }
}
