/*
 * Holds the values gathered for a new work item, each paired with a flag that records whether it
 * was ever assigned, so assigning null still counts as set. The project area is fixed by the
 * constructor, and the repository is read lazily from that project area's Parent. Every property
 * setter stores its value, sets its flag and then raises ContextChangedEvent through
 * SetContextChanged, so subscribers hear about each assignment even when the value does not
 * change. The event's add and remove accessors update the shared delegate with a compare-and-swap
 * loop rather than a lock.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.ui.dialogs.lightweightworkitemcreator
{
  /// <summary>
  /// Identifies the work item creation context.
  /// </summary>
  public class LightweightWorkItemCreationContext
  {
    /// <summary>
    /// Backing delegate for ContextChangedEvent; it is null while nobody is subscribed, which
    /// SetContextChanged checks before invoking it.
    /// </summary>
    event EventHandler ch;
    public event EventHandler ContextChangedEvent
    {
      // Reads the current delegate, builds the combined one, and swaps it in only if the field
      // still holds what was read; if another thread changed it meanwhile, CompareExchange returns
      // that newer value and the loop retries with it, so no concurrent subscription is lost.
      add
      {
        EventHandler handler = ch;
        EventHandler comparand;
        do
        {
          comparand = handler;
          EventHandler handler2 = (EventHandler)Delegate.Combine( comparand, value );
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>( ref ch, handler2, comparand );
        } while ( handler != comparand );
      }
      remove
      {
        EventHandler handler = ch;
        EventHandler comparand;
        do
        {
          comparand = handler;
          // Removing a handler that is not subscribed returns the list unchanged, so the swap
          // succeeds and nothing is removed.
          EventHandler handler2 = (EventHandler)Delegate.Remove( comparand, value );
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>( ref ch, handler2, comparand );
        } while ( handler != comparand );
      }
    }

    private readonly ProjectAreaWorkingCopy projectArea;
    private ITeamRepository teamRepository;
    private string summary;
    private string description;
    private UIItemDTO category;
    private UIItemDTO foundIn;
    private UIItemDTO severity;
    private UIItemDTO workItemType;
    private UIItemDTO ownedBy;
    private UIItemDTO target;
    private string tags;
    private readonly bool isProjectAreaSet;
    private bool isRepositorySet;
    private bool isSummarySet;
    private bool isDescriptionSet;
    private bool isCategorySet;
    private bool isSeveritySet;
    private bool isFoundInSet;
    private bool isWorkItemTypeSet;
    private bool isOwnedBySet;
    private bool isTargetSet;
    private bool isTagsSet;

    public LightweightWorkItemCreationContext( ProjectAreaWorkingCopy projectArea )
    {
      this.projectArea = projectArea;
      // A null project area leaves both the project area and repository flags false; a non-null
      // one marks both as set from the start.
      this.isProjectAreaSet = projectArea != null;
      this.isRepositorySet = projectArea != null;
    }

    public ProjectAreaWorkingCopy ProjectArea
    {
      get { return this.projectArea; }
    }

    public ITeamRepository TeamRepository
    {
      get
      {
        // Caches the project area's Parent on first read; the repository flag becomes true on
        // every read, even when there is no project area and null is returned.
        if ( this.teamRepository == null && this.projectArea != null )
        {
          this.teamRepository = this.projectArea.Parent;
        }
        this.isRepositorySet = true;
        return this.teamRepository;
      }
    }

    public string Summary
    {
      get
      {
        return this.summary;
      }
      set
      {
        this.summary = value;
        this.isSummarySet = true;
        SetContextChanged();
      }
    }

    public string Description
    {
      get
      {
        return this.description;
      }
      set
      {
        this.description = value;
        this.isDescriptionSet = true;
        SetContextChanged();
      }
    }

    public UIItemDTO Category
    {
      get
      {
        return this.category;
      }
      set
      {
        this.category = value;
        this.isCategorySet = true;
        SetContextChanged();
      }
    }

    public UIItemDTO FoundIn
    {
      get
      {
        return this.foundIn;
      }
      set
      {
        this.foundIn = value;
        this.isFoundInSet = true;
        SetContextChanged();
      }
    }

    public UIItemDTO Severity
    {
      get
      {
        return this.severity;
      }
      set
      {
        this.severity = value;
        this.isSeveritySet = true;
        SetContextChanged();
      }
    }

    public UIItemDTO WorkItemType
    {
      get
      {
        return this.workItemType;
      }
      set
      {
        this.workItemType = value;
        this.isWorkItemTypeSet = true;
        SetContextChanged();
      }
    }

    public string Tags
    {
        get
        {
          return this.tags;
      }
        set
        {
          this.tags = value;
          this.isTagsSet = true;
          SetContextChanged();
      }
    }

    public UIItemDTO OwnedBy
    {
      get
      {
        return this.ownedBy;
      }
      set
      {
        this.ownedBy = value;
        this.isOwnedBySet = true;
        SetContextChanged();
      }
    }

    public UIItemDTO Target
    {
      get
      {
        return this.target;
      }
      set
      {
        this.target = value;
        this.isTargetSet = true;
        // Choosing the unassigned option keeps the value stored but reports Target as not set; the
        // value and its Id must be non-null because Id is compared here.
        if(this.target.Id.Equals(WorkItemUIConstants.UNASSIGNED_OPTION.Id))
        {
          this.isTargetSet = false;
        }
        SetContextChanged();
      }
    }

    public bool IsProjectAreaSet
    {
      get { return this.isProjectAreaSet; }
    }

    public bool IsRepositorySet
    {
      get { return this.isRepositorySet; }
    }

    public bool IsSummarySet
    {
      get { return this.isSummarySet; }
    }

    public bool IsDescriptionSet
    {
      get { return this.isDescriptionSet; }
    }

    public bool IsCategorySet
    {
      get { return this.isCategorySet; }
    }

    public bool IsSeveritySet
    {
      get { return this.isSeveritySet; }
    }

    public bool IsFoundInSet
    {
      get { return this.isFoundInSet; }
    }

    public bool IsWorkItemTypeSet
    {
      get { return this.isWorkItemTypeSet; }
    }


    public bool IsTagsSet
    {
      get { return this.isTagsSet; }
    }

    public bool IsOwnedBySet
    {
      get { return this.isOwnedBySet; }
    }

    public bool IsTargetSet
    {
      get { return this.isTargetSet; }
    }

    /// <summary>
    /// Raises the event with this context as sender and empty event arguments.
    /// </summary>
    private void SetContextChanged() 
    {
      if ( ch != null )
        ch( this, new System.EventArgs() );
    }
  }
}
