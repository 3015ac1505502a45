/*
 * Holds one component for display and keeps several display strings in step with its name,
 * baseline, owner and visibility. One constructor is for a component at a baseline inside a
 * workspace; the other is for an owned component with no baseline. SetName, the Owner setter and
 * SetVisibility each rebuild the strings they affect, and the display properties have private
 * setters, so those members are the only outside way to change them. The format constants place a
 * left-to-right mark before each parenthesised part, so right-to-left names cannot reorder it.
 */
using System;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using component = com.ibm.team.scm.common;

namespace com.ibm.team.scm.common
{
    public class ComponentWorkingCopy
    {
        private int baselineId;
        private string baselineName;
        private ComponentOwnerWorkingCopy owner;

        //Unicode control to guarantee Hebrew and arabic Bidi text is properly displayed
        private const char LRM = '\u200E';
        // No owner format string with component name and baseline information
        const string COMPONENT_BASELINE_FORMAT = "{0} {3}({1}: {2})";
        // Owner format string with component name and baseline information
        const string COMPONENT_BASELINE_WITH_OWNER_FORMAT = "{0} {4}({1}: {2}) ({3})";
        //Format for new Component (Name + OwnerName)
        const String COMPONENT_WITH_OWNER_FORMAT = "{0} {2}({1})";
        //Format for ComponentDetails - DisplayName(Private/Public...)
        const String COMPONENT_WITH_ACCESS_FORMAT = "{0} {2}({1})";

        public string Name { get; private set; }
        public string ItemId {get;set;}
        public Workspace Parent {get;set;}
        public ITeamRepository Repository {get;set;}
        // Name to display in the UI
        public string DisplayName { get; private set;}
        public string LongDisplayName { get; private set; }
        public string DisplayNameWithAccess {get; private set; }

        public int BaselineId { 
            get { return baselineId; } 
            set { baselineId = value; } // Value -1 -> no baselineId
        }

        public string BaselineName { 
            get{ return baselineName;}
            set {baselineName = value;} }

        public ComponentOwnerWorkingCopy Owner {
            get{ return owner; }
            set{
                //UI objects can become null for whatever reason. We should handle nulls
                owner = value;
                ChangeOwnerInfoInName(owner);
            }
        }

        /// <summary>
        /// Kept apart from Owner: the baseline constructor sets only this, the owner constructor
        /// copies it from the owner, and the Owner setter does not update it.
        /// </summary>
        public String OwnerId { get; set; }
        public string Visibility { get; private set; }
        public string ProjectAreaIdForVisibility { get; private set; }
        public string DisplayVisibility { get; private set; }

        public ComponentWorkingCopy(string componentId, string componentName,  Workspace workspace, ITeamRepository repository,string ownerId, int baselineId, string baselineName, SourceArtifactVisibility visibility)
        {
            Parent = workspace;
            Repository = repository;
            Name = componentName;
            ItemId = componentId;
            this.baselineId = baselineId;
            this.baselineName = baselineName;
            OwnerId = ownerId;
            Visibility = visibility.Visibility;
            ProjectAreaIdForVisibility = visibility.ProjectAreaIdForVisibility;
            // For name Core, baseline 5 and baseline name Release this gives Core, a left-to-right
            // mark, then (5: Release).
            DisplayName = string.Format(COMPONENT_BASELINE_FORMAT, componentName, baselineId, baselineName,LRM);           // for Baselines
            // No owner is set by this constructor, so the long name equals the short one until
            // Owner is assigned.
            LongDisplayName = DisplayName;
            // Visibility is assigned above first, because SetDisplayNameWithAccess reads it.
            SetDisplayNameWithAccess();
        }
        
        // Assume owner is not null here -> Empty or deleted components are not shown
        public ComponentWorkingCopy(ITeamRepository repository, string componentId, string componentName, SourceArtifactVisibility visibility, ComponentOwnerWorkingCopy owner)
        {
            Repository = repository;
            Name = componentName;
            ItemId = componentId;
            // Name is assigned before Owner because the Owner setter formats Name into
            // LongDisplayName. With no baseline name, that gives Core, a mark, then (Dev Team).
            Owner = owner;
            OwnerId = owner.OwnerId;
            Visibility = visibility.Visibility;
            ProjectAreaIdForVisibility = visibility.ProjectAreaIdForVisibility;
            DisplayName = Name;
            // This overwrites the owner-formatted LongDisplayName the Owner setter has just built,
            // so a component made here starts with its plain name.
            LongDisplayName = Name;
            SetDisplayNameWithAccess();
        }

        /// <summary>
        /// If a baseline name is set, rebuilds DisplayName with the baseline format and
        /// LongDisplayName with the baseline-and-owner format. Otherwise DisplayName becomes the
        /// bare name and LongDisplayName becomes name plus owner. With no owner, LongDisplayName
        /// keeps its old text.
        /// </summary>
        public void SetName(String newName)
        {
            Name = newName;
            if (!String.IsNullOrEmpty(baselineName))
            {
                DisplayName = string.Format(COMPONENT_BASELINE_FORMAT, Name, baselineId, baselineName,LRM); // Name does not have the version id
                if (Owner != null)
                {
                    LongDisplayName = String.Format(COMPONENT_BASELINE_WITH_OWNER_FORMAT, Name, baselineId, baselineName, Owner.OwnerName, LRM);
                }
            }
            else
            {
                DisplayName = newName;
                if (Owner != null)
                {
                    LongDisplayName = String.Format(COMPONENT_WITH_OWNER_FORMAT, Name, Owner.OwnerName, LRM);
                }
            }
            SetDisplayNameWithAccess();
        }

        /// <summary>
        /// Gets the display string for Visibility from VisibilityUtils and formats it after the
        /// name, for example Core, a mark, then (display string). It falls back to the bare Name
        /// when Visibility or the returned string is null or empty.
        /// </summary>
        private void SetDisplayNameWithAccess()
        {
            if (!String.IsNullOrEmpty(Visibility))
            {
                //COntains NLS string, no need to translate
                DisplayVisibility = VisibilityUtils.GetDisplayStringForVisibility(Visibility);
                if (!String.IsNullOrEmpty(DisplayVisibility))
                {
                    DisplayNameWithAccess = String.Format(COMPONENT_WITH_ACCESS_FORMAT, Name, DisplayVisibility, LRM);
                }
                else
                {
                    DisplayNameWithAccess = Name;
                }
            }
            else
            {
                DisplayNameWithAccess = Name;
            }
        }

        /// <summary>
        /// Returns the name shown beside a scoped visibility: the owner's optional project area
        /// name for the two project scopes, the owner's name for team-private scope, and null for
        /// any other value. It reads the owner, so it expects one to be set.
        /// </summary>
        public String GetProjectAreaOrTeamAreaForVisibility()
        {
            if (Visibility.Equals(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE) || Visibility.Equals(VisibilityData.CONTRIBUTOR_OWNED_PROJECT_SCOPE))
            {
                return owner.OptionalProjectAreaName;
            }
            else if (Visibility.Equals(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE))
            {
                return Owner.OwnerName;
            }
            return null;
        }

        /// <summary>
        /// Stores the new visibility and project area id, then rebuilds DisplayVisibility and the
        /// access label. An empty visibility leaves DisplayVisibility as it was and sets the label
        /// to Name.
        /// </summary>
        public void SetVisibility(SourceArtifactVisibility visibility)
        {
            Visibility = visibility.Visibility;
            ProjectAreaIdForVisibility = visibility.ProjectAreaIdForVisibility;
            if (!String.IsNullOrEmpty(Visibility))
            {
                DisplayVisibility = VisibilityUtils.GetDisplayStringForVisibility(Visibility);
                DisplayNameWithAccess = String.Format(COMPONENT_WITH_ACCESS_FORMAT, Name, DisplayVisibility, LRM);
            }
            else
            {
                DisplayNameWithAccess = Name;
            }
        }

        /// <summary>
        /// Called from the Owner setter. With a baseline name it gives, for example, Core, a mark,
        /// (5: Release) (Dev Team); otherwise it gives name plus owner. A null owner leaves
        /// LongDisplayName unchanged.
        /// </summary>
        private void ChangeOwnerInfoInName(ComponentOwnerWorkingCopy newOwner)
        {
            if (newOwner != null)
            {
                if (!String.IsNullOrEmpty(baselineName))
                {
                    LongDisplayName = String.Format(COMPONENT_BASELINE_WITH_OWNER_FORMAT, Name, baselineId, baselineName, newOwner.OwnerName, LRM);
                }
                else
                {
                    LongDisplayName = String.Format(COMPONENT_WITH_OWNER_FORMAT, Name, newOwner.OwnerName, LRM);
                }
            }
        }
    }
}
