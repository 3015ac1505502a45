/*
 * Holds the attribute values edited in a lightweight work item dialog, each paired with a flag
 * that records whether it was assigned since construction or the last reset. Each attribute setter
 * stores the value, raises its flag and fires ContextChangedEvent, so listeners hear about every
 * edit. GetModifiedAttributeStringValues and GetModifiedAttributeValues then check the flags and
 * collect only the flagged attributes under fixed attribute keys, as strings or as the objects
 * themselves. ResetContextChangedFlag clears the attribute flags so the next collection starts
 * empty, and it notifies listeners too.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;

namespace com.ibm.team.workitem.ui.dialogs.lightweightworkitemeditor
{
    public class LightweightWorkItemEditorContext
    {
        /// <summary>
        /// Item id and project area are fixed at construction; every other value below is assigned
        /// later through its property.
        /// </summary>
        private readonly string itemId;
        private string stateId;
        private readonly ProjectAreaWorkingCopy projectArea;
        private ITeamRepository teamRepository;
        private ContentDTO summary;
        private StateAction state;
        private UIItemDTO resolution;
        private ContentDTO description;
        private ContentDTO comments;
        private UIItemDTO workItemType;
        private UIItemDTO severity;
        private UIItemDTO foundIn;
        private UIItemDTO category;
        private ContentDTO tags;
        private UIItemDTO ownedBy;
        private UIItemDTO priority;
        private UIItemDTO target;
        private UIItemDTO duration;
        private UIItemDTO correctedEstimate;
        private UIItemDTO timeSpent;
        
        /// <summary>
        /// One flag per value; a flag is true once its setter has run, even if the value assigned
        /// is null or equals the old one, and it decides what the GetModified methods include.
        /// </summary>
        private readonly bool isItemIdSet;
        private bool isStateIdSet;
        private readonly bool isProjectAreaSet;
        private bool isRepositorySet;
        private bool isSummarySet;
        private bool isStateSet;
        private bool isResolutionSet;
        private bool isDescriptionSet;
        private bool isCommentsSet;
        private bool isWorkItemTypeSet;
        private bool isSeveritySet;
        private bool isFoundInSet;
        private bool isCategorySet;
        private bool isTagsSet;
        private bool isOwnedBySet;
        private bool isPrioritySet;
        private bool isTargetSet;
        private bool isDurationSet;
        private bool isCorrectedEstimateSet;
        private bool isTimeSpentSet;

        /// <summary>
        /// Raised after every attribute assignment and after ResetContextChangedFlag, with empty
        /// EventArgs and this context as sender.
        /// </summary>
        public event EventHandler ContextChangedEvent;

        /// <summary>
        /// The item id flag is true even for a null or empty id; the project area and repository
        /// flags are true only when a project area is given, because the repository is later taken
        /// from it.
        /// </summary>
        public LightweightWorkItemEditorContext(string itemId, ProjectAreaWorkingCopy projectArea)
        {
            this.projectArea = projectArea;
            this.itemId = itemId;

            isItemIdSet = true;
            isProjectAreaSet = (projectArea != null);
            isRepositorySet = (projectArea != null);
        }

        public string ItemId
        {
            get { return itemId; }
        }

        public string StateId
        {
            get { return stateId; }
            // Assigning StateId raises its flag but fires no ContextChangedEvent, unlike the
            // attribute setters below.
            set
            {
                isStateIdSet = true;
                stateId = value;
            }
        }

        public ProjectAreaWorkingCopy ProjectArea
        {
            get { return projectArea; }
        }

        public ITeamRepository TeamRepository
        {
            // The repository is looked up lazily from the project area's Parent and cached on
            // first read; with no project area it stays null.
            get
            {
                if (teamRepository == null && projectArea != null)
                {
                    teamRepository = projectArea.Parent;
                }
                // Reading this property marks the repository as set even when the result is null,
                // so IsRepositorySet turns true again after a reset as soon as anyone reads it.
                isRepositorySet = true;
                return teamRepository;
            }
        }

        public ContentDTO Summary
        {
            get { return summary; }
            // Every attribute setter from here on follows the same three steps: store the value,
            // raise its flag, then notify listeners, so handlers already see the new value and
            // flag.
            set
            {
                summary = value;
                isSummarySet = true;
                SetContextChanged();
            }
        }

        public StateAction State
        {
            get { return state; }
            set
            {
                state = value;
                isStateSet = true;
                SetContextChanged();
            }
        }

        public UIItemDTO Resolution
        {
            get { return resolution; }
            set
            {
                resolution = value;
                isResolutionSet = true;
                SetContextChanged();
            }
        }

        public ContentDTO Description
        {
            get { return description; }
            set
            {
                description = value;
                isDescriptionSet = true;
                SetContextChanged();
            }
        }

        public ContentDTO Comments
        {
            get { return comments; }
            set
            {
                comments = value;
                isCommentsSet = true;
                SetContextChanged();
            }
        }

        public UIItemDTO WorkItemType
        {
            get { return workItemType; }
            set
            {
                workItemType = value;
                isWorkItemTypeSet = true;
                SetContextChanged();
            }
        }

        public UIItemDTO Severity
        {
            get { return severity; }
            set
            {
                severity = value;
                isSeveritySet = true;
                SetContextChanged();
            }
        }

        public UIItemDTO FoundIn
        {
            get { return foundIn; }
            set
            {
                foundIn = value; 
                isFoundInSet = true;
                SetContextChanged();
            }
        }

        public UIItemDTO Category
        {
            get { return category; }
            set
            {
                category = value;
                isCategorySet = true;
                SetContextChanged();
            }
        }

        public ContentDTO Tags
        {
            get { return tags; }
            set
            {
                tags = value;
                isTagsSet = true;
                SetContextChanged();
            }
        }

        public UIItemDTO OwnedBy
        {
            get { return ownedBy; }
            set
            {
                ownedBy = value;
                isOwnedBySet = true;
                SetContextChanged();
            }
        }

        public UIItemDTO Priority
        {
            get { return priority; }
            set
            {
                priority = value;
                isPrioritySet = true;
                SetContextChanged();
            }
        }

        public UIItemDTO Target
        {
            get { return target; }
            set
            {
                target = value;
                isTargetSet = true;
                SetContextChanged();
            }
        }

        public UIItemDTO Duration
        {
            get { return duration; }
            set
            {
                duration = value;
                isDurationSet = true;
                SetContextChanged();
            }
        }

        public UIItemDTO CorrectedEstimate
        {
            get { return correctedEstimate; }
            set
            {
                correctedEstimate = value;
                isCorrectedEstimateSet = true;
                SetContextChanged();
            }
        }

        public UIItemDTO TimeSpent
        {
            get { return timeSpent; }
            set
            {
                timeSpent = value;
                isTimeSpentSet = true;
                SetContextChanged();
            }
        }

        public bool IsItemIdSet
        {
            get { return isItemIdSet; }
        }

        public bool IsStateIdSet
        {
            get { return isStateIdSet; }
        }

        public bool IsProjectAreaSet
        {
            get { return isProjectAreaSet; }
        }

        public bool IsRepositorySet
        {
            get { return isRepositorySet; }
        }

        public bool IsSummarySet
        {
            get { return isSummarySet; }
        }

        public bool IsStateSet
        {
            get { return isStateSet; }
        }

        public bool IsResolutionSet
        {
            get { return isResolutionSet; }
        }

        public bool IsDescriptionSet
        {
            get { return isDescriptionSet; }
        }

        public bool IsCommentsSet
        {
            get { return isCommentsSet; }
        }

        public bool IsWorkItemTypeSet
        {
            get { return isWorkItemTypeSet; }
        }

        public bool IsSeveritySet
        {
            get { return isSeveritySet; }
        }

        public bool IsFoundInSet
        {
            get { return isFoundInSet; }
        }

        public bool IsCategorySet
        {
            get { return isCategorySet; }
        }

        public bool IsTagsSet
        {
            get { return isTagsSet; }
        }

        public bool IsOwnedBySet
        {
            get { return isOwnedBySet; }
        }

        public bool IsPrioritySet
        {
            get { return isPrioritySet; }
        }

        public bool IsTargetSet
        {
            get { return isTargetSet; }
        }

        public bool IsDurationSet
        {
            get { return isDurationSet; }
        }

        /// <summary>
        /// Reports the flag of CorrectedEstimate; GetModified methods use this name to decide
        /// whether correctedEstimate is included.
        /// </summary>
        public bool IsCorrectedEsitmateSet
        {
            get { return isCorrectedEstimateSet; }
        }

        public bool IsTimeSpentSet
        {
            get { return isTimeSpentSet; }
        }

        /// <summary>
        /// Shared by all attribute setters; the null check skips raising when no handler is
        /// attached.
        /// </summary>
        private void SetContextChanged()
        {
            if (ContextChangedEvent != null)
                ContextChangedEvent(this, new EventArgs());
        }

        //Resets flags for context changed
        public void ResetContextChangedFlag()
        {
            // Clears only the attribute flags; the item id, project area and StateId flags keep
            // their values, and the stored attribute values themselves are not cleared.
            isCategorySet = false;
            isCommentsSet = false;
            isCorrectedEstimateSet = false;
            isDescriptionSet = false;
            isDurationSet = false;
            isFoundInSet = false;
            isOwnedBySet = false;
            isPrioritySet = false;
            isRepositorySet = false;
            isResolutionSet = false;
            isSeveritySet = false;
            isStateSet = false;
            isSummarySet = false;
            isTagsSet = false;
            isTargetSet = false;
            isTimeSpentSet = false;
            isWorkItemTypeSet = false;

            // Listeners are told about the reset just as about an edit, so anything bound to the
            // flags can refresh.
            if (ContextChangedEvent != null)
                ContextChangedEvent(this, new EventArgs());
        }

        /// <summary>
        /// Builds a string per flagged attribute for an update; each key is added at most once, so
        /// Dictionary.Add cannot hit a duplicate. State is not collected here, only in
        /// GetModifiedAttributeValues.
        /// </summary>
        public Dictionary<string, string> GetModifiedAttributeStringValues() 
        {
            Dictionary<string, string> attributesToUpdate = new Dictionary<string, string>();
            if(IsSummarySet) 
            {
                // Content is read from the stored object, so an attribute set to null throws
                // NullReferenceException here; Resolution is the one attribute with a null case.
                attributesToUpdate.Add("summary", Summary.Content);
            }
            if(IsResolutionSet) 
            {
                // A null resolution is written as "0", so clearing the resolution still produces
                // an entry instead of failing.
                attributesToUpdate.Add("internalResolution", Resolution != null ? Resolution.Id : "0");
            }
            if(IsWorkItemTypeSet) 
            {
                attributesToUpdate.Add("workItemType", WorkItemType.Id);
            }
            if(IsSeveritySet) 
            {
                attributesToUpdate.Add("internalSeverity", Severity.Id);
            }
            if(IsFoundInSet) 
            {
                attributesToUpdate.Add("foundIn", FoundIn.Id);
            }
            if(IsCategorySet) 
            {
                attributesToUpdate.Add("category", Category.Id);
            }
            if(IsTagsSet) 
            {
                attributesToUpdate.Add("internalTags", Tags.Content);
            }
            if(IsOwnedBySet) 
            {
                attributesToUpdate.Add("owner", OwnedBy.Id);
            }
            if(IsPrioritySet) 
            {
                attributesToUpdate.Add("internalPriority", Priority.Id);
            }
            if(IsTargetSet) 
            {
                attributesToUpdate.Add("target", Target.Id);
            }
            // Duration, corrected estimate and time spent send their Label, not their Id, so the
            // displayed text is what goes into the map.
            if(IsDurationSet) 
            {
                attributesToUpdate.Add("duration", Duration.Label);                
            }
            if(IsCorrectedEsitmateSet) 
            {
                attributesToUpdate.Add("correctedEstimate", CorrectedEstimate.Label);                
            }
            if(IsTimeSpentSet) 
            {
                attributesToUpdate.Add("timeSpent", TimeSpent.Label);
            }
            // Comments come last; their Content text is sent under the internalComments key.
            if(IsCommentsSet) 
            {
                attributesToUpdate.Add("internalComments", Comments.Content);
            }
            return attributesToUpdate;
        }

        /// <summary>
        /// Same keys and flags as the string version, plus internalState for State, but the stored
        /// objects are added as they are, nulls included, so nothing is dereferenced and no entry
        /// can throw.
        /// </summary>
        public Dictionary<string, object> GetModifiedAttributeValues() 
        {
            Dictionary<string, object> attributesToUpdate = new Dictionary<string, object>();
            if(IsSummarySet) 
            {
                attributesToUpdate.Add("summary", Summary);
            }
            if(IsStateSet) 
            {
                // StateAction is added as the object under internalState; it is the only entry
                // with no counterpart in the string map.
                attributesToUpdate.Add("internalState", State);
            }        
            if(IsResolutionSet) 
            {
                attributesToUpdate.Add("internalResolution", Resolution);
            }
            if(IsWorkItemTypeSet) 
            {
                attributesToUpdate.Add("workItemType", WorkItemType);
            }
            if(IsSeveritySet) 
            {
                attributesToUpdate.Add("internalSeverity", Severity);
            }
            if(IsFoundInSet) 
            {
                attributesToUpdate.Add("foundIn", FoundIn);
            }
            if(IsCategorySet) 
            {
                attributesToUpdate.Add("category", Category);
            }
            if(IsTagsSet) 
            {
                attributesToUpdate.Add("internalTags", Tags);
            }
            if(IsOwnedBySet) 
            {
                attributesToUpdate.Add("owner", OwnedBy);
            }
            if(IsPrioritySet) 
            {
                attributesToUpdate.Add("internalPriority", Priority);
            }
            if(IsTargetSet) 
            {
                attributesToUpdate.Add("target", Target);
            }
            if(IsDurationSet) 
            {
                attributesToUpdate.Add("duration", Duration);                
            }
            if(IsCorrectedEsitmateSet) 
            {
                attributesToUpdate.Add("correctedEstimate", CorrectedEstimate);                
            }
            if(IsTimeSpentSet) 
            {
                attributesToUpdate.Add("timeSpent", TimeSpent);
            }
            if(IsCommentsSet) 
            {
                attributesToUpdate.Add("internalComments", Comments);
            }
            return attributesToUpdate;
        }
    }   
}
