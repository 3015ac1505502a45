/*
 * Holds the editable state of a component editor (name, visibility, project-area scope and owner
 * details) as properties that editor controls bind to. Most setters raise PropertyChanged with the
 * property's name so bound controls refresh. The change flags, the owner ids and Repository are
 * plain values that raise nothing. Assigning a working copy, or an owning project area, team area
 * or contributor, pushes derived values into ComponentName, Owner and the owner icons through
 * their own notifying setters, so those bindings update as well.
 */
using System;
using System.Linq;
using System.ComponentModel;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.process.common;
using com.ibm.team.process.@internal.common.rest;

namespace com.ibm.team.scm.ui.editors.component
{
    /// <summary>
    /// To access the data model from the editor section controls via data binding.
    /// </summary>
    class ComponentEditorData : INotifyPropertyChanged
    {
        private ITeamRepository repository;

        public ITeamRepository Repository
        {
            get { return repository; }
            set { this.repository = value; }
        }
        // THIS COMPONENT NAME IS THE EDITED ONE. NOT USE THE WC ONE, WHICH IS READ FROM SERVER 
        private string componentName;

        /// <summary>
        /// Raises a notification on every assignment, including the indirect one made when a
        /// working copy is assigned.
        /// </summary>
        public string ComponentName
        {
            get { return componentName; }
            set
            {
                componentName = value;
                Notify("ComponentName");
            }
        }

        private bool isComponentNameChanged = false;

        /// <summary>
        /// Plain flag with no notification; nothing in this class sets it, so callers must keep it
        /// in step with ComponentName.
        /// </summary>
        public bool IsComponentNameChanged
        {
            get { return isComponentNameChanged; }
            set { isComponentNameChanged = value; }
        }

        //could be null, in which means a new Component is creating
        private ComponentWorkingCopy componentWorkingCopy = null;

        public ComponentWorkingCopy ComponentWorkingCopy
        {
            get { return componentWorkingCopy; }
            // Raises its own notification first, then copies DisplayName into ComponentName and
            // the owner's OwnerName into Owner, each of which raises a further notification.
            set 
            {
                Notify("ComponentWorkingCopy");
                componentWorkingCopy = value;
                ComponentName = componentWorkingCopy.DisplayName;
                Owner = componentWorkingCopy.Owner.OwnerName;
            }
        }

        //this could be null, which means a new component
        public string ComponentId { get; set; }

        /// <summary>
        /// Like OwnerChanged, a plain flag that callers set and read; it is not tied to
        /// DisplayComponentVisibility.
        /// </summary>
        public bool VisibilityChanged { get; set; } = false;
        private string displayComponentVisibility;

        public string DisplayComponentVisibility
        {
            get { return displayComponentVisibility; }
            set
            {
                displayComponentVisibility = value;
                Notify("DisplayComponentVisibility");
            }
        }

        /// <summary>
        /// Starts null and stays null until a caller assigns a scope.
        /// </summary>
        private string newProjectAreaScope=null;

        public string NewProjectAreaScope
        {
            get { return newProjectAreaScope; }
            set
            {
                newProjectAreaScope = value;
                Notify("NewProjectAreaScope");
            }
        }
        /// <summary>
        /// OldOwnerId and NewOwnerId are plain values with no notification, so bound controls are
        /// not refreshed when they change.
        /// </summary>
        private string oldOwnerId;

        public string OldOwnerId
        {
            get { return oldOwnerId; }
            set { oldOwnerId = value; }
        }
        private string owner;

        public string Owner
        {
            get { return owner; }
            set
            {
                owner = value;
                Notify("Owner");
            }
        }
        private string ownerType;

        public string OwnerType
        {
            get { return ownerType; }
            set { ownerType = value; Notify("OwnerType"); }
        }

        public bool OwnerChanged { get; set; } = false;
        
        private Uri ownerIcon;

        public Uri OwnerIcon
        {
            get { return ownerIcon; }
            set { ownerIcon = value; Notify("OwnerIcon"); }
        }
        private Uri ownerOverlay = null;

        public Uri OwnerOverlay
        {
            get { return ownerOverlay; }
            set { ownerOverlay = value; Notify("OwnerOverlay"); }
        }

        private string newOwnerId = null;

        public string NewOwnerId
        {
            get { return newOwnerId; }
            set { newOwnerId = value; }
        }
        private ProjectAreaWorkingCopy owningProjectArea;


        public ProjectAreaWorkingCopy OwningProjectArea
        {
            get { return owningProjectArea; }
            // Assigning null stores null but leaves Owner and OwnerIcon as they were; a non-null
            // area sets the project-area icon and the DTO's name.
            set
            {
                owningProjectArea = value;
                if (owningProjectArea != null)
                {
                    OwnerIcon = SCMImageCollection.GetImageUri("projectarea_obj.gif");

                    Owner = owningProjectArea.DTO.Name;
                }

            }
        }
        private TeamAreaWorkingCopy owningTeamArea;

        public TeamAreaWorkingCopy OwningTeamArea
        {
            get { return owningTeamArea; }
            // Same pattern as OwningProjectArea, using the team-area icon and the team area's
            // Name.
            set
            {
                owningTeamArea = value;
                if (owningTeamArea != null)
                {
                    OwnerIcon = SCMImageCollection.GetImageUri("teamarea_obj.gif");
                    Owner = owningTeamArea.Name;
                }

            }
        }

        private ContributorWorkingCopy owningContributor;

        public ContributorWorkingCopy OwningContributor
        {
            get { return owningContributor; }
            // Besides the icon and name, a contributor also sets OwnerOverlay; the project-area
            // and team-area setters never change OwnerOverlay.
            set
            {
                owningContributor = value;
                if (owningContributor != null)
                {
                    OwnerIcon = SCMImageCollection.GetImageUri("presence_offline.gif");
                    OwnerOverlay = SCMImageCollection.GetImageUri("user_ovr.gif");
                    Owner = owningContributor.Name;
                  }
            }
        }


        /// <summary>
        /// Owner starts as the resource text for no owner until one of the owning setters replaces
        /// it; ComponentName goes through its setter, so it raises a notification even though no
        /// handler can be attached yet.
        /// </summary>
        internal ComponentEditorData(ITeamRepository repository, string componentId, string componentName)
        {
            this.Repository = repository;
            this.ComponentId = componentId;
            this.ComponentName = componentName;

            this.Owner = ScmUILibrary_VSResources.OWNER_NONE;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when at least one handler is attached, so setters called before
        /// binding do nothing visible.
        /// </summary>
        protected void Notify(string propName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
