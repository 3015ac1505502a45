 using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Markup;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.dialogs.lightweightworkitemcreator;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.wizards.newworkitem;

namespace com.ibm.team.workitem.ui.dialogs.workitemselection
{
  /// <summary>
  /// Work item selection dialog.
  /// </summary>
  public partial class WorkItemSelectionDialog : RTCWindow
  {
    public const bool MULTIPLE_SELECTION = true;

    /// <summary>
    /// Always read live from the user control, so it reflects any project area chosen after
    /// construction.
    /// </summary>
    private ProjectAreaWorkingCopy projectArea
    {
      get { return this.workItemSelectionUserControl.GetProjectArea(); } 
    }

    private readonly DependencyObject parentObject;

    private bool isWorkItemCreation = false;
    private bool preCreation;
    private bool postCreation;
    /// <summary>
    /// Default constructor.
    /// </summary>
    private WorkItemSelectionDialog( DependencyObject parent )
    {
      InitializeComponent();

      // the user control looses its parent when passed to the dialog
      // control is parented to itself for reverse parent lookup in WPFUtil.GetParentWin32Window
      WPFUtil.ParentToWin32Window( parent, this );
      // The control needs the caller's parent for its own dialogs, because the dialog's visual
      // parent is not the caller.
      this.workItemSelectionUserControl.parentObject = parent;

      // initially the button is disabled as no result exists yet
      this.workItemPickerOKButton.IsEnabled = false;

      this.Loaded += new RoutedEventHandler( WorkItemSelectionDialog_Loaded );
      this.workItemSelectionUserControl.OnSearchCompleted += SelectionControl_OnSearchCompleted;
      this.workItemSelectionUserControl.OnWorkItemsSelected += SelectionControl_OnWorkItemsSelected;
      this.workItemSelectionUserControl.OnWorkItemsDeselected += SelectionControl_OnWorkItemsDeselected;
      this.workItemSelectionUserControl.OnWorkItemDoubleClicked += SelectionControl_OnWorkItemDoubleClicked;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public WorkItemSelectionDialog( DependencyObject parent, bool multiSelection )
      : this( parent )
    {
      this.workItemSelectionUserControl.multipleSelection = multiSelection;

      // Each public constructor sets the selection mode before choosing the project area scope: a
      // default area, a repository restriction or an explicit area.
      this.workItemSelectionUserControl.SetDefaultProjectArea();
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public WorkItemSelectionDialog( DependencyObject parent, ITeamRepository repository, bool multiSelection )
      : this( parent )
    {
      this.workItemSelectionUserControl.multipleSelection = multiSelection;

      this.workItemSelectionUserControl.RestrictToRepository( repository );
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public WorkItemSelectionDialog( DependencyObject parent, ProjectAreaWorkingCopy projectArea, bool multiSelection )
      : this( parent )
    {
      this.workItemSelectionUserControl.multipleSelection = multiSelection;

      this.workItemSelectionUserControl.SetProjectArea( projectArea );
    }

    /// <summary>
    /// Click event handler for OK button.
    /// </summary>
    private void OKButton_Click( object sender, RoutedEventArgs e )
    {
      this.DialogResult = true;
    }

    private void CreateWorkItem_Click( object sender, RoutedEventArgs e )
    {
      // Closes the dialog as accepted; GetResults then runs creation instead of reading the
      // selection.
      this.isWorkItemCreation = true;
      this.DialogResult = true;
    }

    /// <summary>
    /// Loaded event handler for the dialog.
    /// </summary>
    private void WorkItemSelectionDialog_Loaded( object sender, RoutedEventArgs e )
    {
      // if the project area could not be defaulted, the project area combo is disabled
      if ( this.projectArea == null && this.workItemSelectionUserControl != null && this.workItemSelectionUserControl.ProjectAreaSelectionCombo != null )
      {
        this.workItemSelectionUserControl.ProjectAreaSelectionCombo.IsEnabled = false;
      }
    }

    /// <summary>
    /// Event handler for the OnSearchCompleted event of the selection user control.
    /// </summary>
    private void SelectionControl_OnSearchCompleted( object sender, EventArgs e )
    {
      this.foundDescription.Text = this.workItemSelectionUserControl.GetSearchResultDescription();
    }

    /// <summary>
    /// Event handler for the OnWorkItemsSelected event of the selection user control.
    /// </summary>
    private void SelectionControl_OnWorkItemsSelected( object sender, EventArgs e )
    {
      this.workItemPickerOKButton.IsEnabled = true;
    }

    /// <summary>
    /// Event handler for the OnWorkItemsDeselected event of the selection user control.
    /// </summary>
    private void SelectionControl_OnWorkItemsDeselected( object sender, EventArgs e )
    {
      this.workItemPickerOKButton.IsEnabled = false;
    }

    /// <summary>
    /// Event handler for the SelectionControl_OnWorkItemDoubleClicked event of the selection user control.
    /// </summary>
    private void SelectionControl_OnWorkItemDoubleClicked( object sender, EventArgs e )
    {
      // Double-clicking accepts the dialog directly, even while the OK button is disabled.
      this.DialogResult = true;
    }

    /// <summary>
    /// Shows this dialog and returns a single work item if the user clicked Ok and the result contains at least one work item.
    /// 
    /// This method should only be called if this dialog is in single selection mode.
    /// </summary>
    /// <returns>A single work item, or <tt>null</tt> if the dialog was cancelled or no work item selected.</returns>
    public WorkItemSummary GetSingleWorkItem()
    {
      WPFUtil.ShowModalDialog( this );

      // DialogResult is nullable; cancelling or closing the window leaves it false or null, and
      // either returns null.
      if ( this.DialogResult == true )
      {
        List<WorkItemSummary> results = GetResults();

        if ( results != null && results.Count > 0 )
        {
          // In multi-selection mode any extra items are dropped and only the first is returned.
          return results[0];
        }
      }

      return null;
    }

    /// <summary>
    /// Shows this dialog and returns a list of work items if the user clicked Ok.
    /// 
    /// This method should only be called if this dialog is in multiple selection mode.
    /// </summary>
    /// <returns>A list of work items.</returns>
    public List<WorkItemSummary> GetMultipleWorkItems()
    {
      WPFUtil.ShowModalDialog( this );

      if ( this.DialogResult == true )
      {
        return GetResults();
      }

      // Null, not an empty list, means cancelled; an accepted dialog with nothing chosen returns
      // the control's list.
      return null;
    }

    /// <summary>
    /// Shows the picker to search and optionally select an existing work item.
    /// This not the only way to select work item.
    /// For ex. you could use the <see cref="WorkItemSelector"/>.
    /// </summary>
    /// <returns>WorkItemSummary</returns>
    public static WorkItemSummary GetWorkItem( DependencyObject parent )
    {
      WorkItemSelectionDialog dialog = new WorkItemSelectionDialog( parent, false);
      return dialog.GetSingleWorkItem();
    }

    /// <summary>
    /// Shows the picker to search and optionally select a set of work items.
    /// This not the only way to select work items.
    /// For ex. you could use the <see cref="WorkItemSelector"/>.
    /// </summary>
    /// <returns>List of WorkItemSummary</returns>
    public static List<WorkItemSummary> GetWorkItems( DependencyObject parent )
    {
      WorkItemSelectionDialog dialog = new WorkItemSelectionDialog( parent, true );
      return dialog.GetMultipleWorkItems();
    }

    /// <summary>
    /// Shows the picker to search and optionally select an existing work item.
    /// This not the only way to select work item.
    /// For ex. you could use the <see cref="WorkItemSelector"/>.
    /// </summary>
    /// <returns>WorkItemSummary</returns>
    public static WorkItemSummary GetWorkItem( DependencyObject parent, ITeamRepository repository )
    {
      WorkItemSelectionDialog dialog = new WorkItemSelectionDialog( parent, repository, false);
      return dialog.GetSingleWorkItem();
    }

    /// <summary>
    /// Shows the picker to search and optionally select a set of work items.
    /// This not the only way to select work items.
    /// For ex. you could use the <see cref="WorkItemSelector"/>.
    /// </summary>
    /// <returns>List of WorkItemSummary</returns>
    public static List<WorkItemSummary> GetWorkItems( DependencyObject parent, ITeamRepository repository )
    {
      WorkItemSelectionDialog dialog = new WorkItemSelectionDialog( parent, repository, true );
      return dialog.GetMultipleWorkItems();
    }

    /// <summary>
    /// Shows the picker to search and optionally select an existing work item.
    /// This not the only way to select work item.
    /// For ex. you could use the <see cref="WorkItemSelector"/>.
    /// </summary>
    /// <returns>WorkItemSummary</returns>
    public static WorkItemSummary GetWorkItem( DependencyObject parent, ProjectAreaWorkingCopy projectArea )
    {
      WorkItemSelectionDialog dialog = new WorkItemSelectionDialog( parent, projectArea, false);
      return dialog.GetSingleWorkItem();
    }

    /// <summary>
    /// Shows the picker to search and optionally select a set of work items.
    /// This not the only way to select work items.
    /// For ex. you could use the <see cref="WorkItemSelector"/>.
    /// </summary>
    /// <returns>List of WorkItemSummary</returns>
    public static List<WorkItemSummary> GetWorkItems( DependencyObject parent, ProjectAreaWorkingCopy projectArea )
    {
      WorkItemSelectionDialog dialog = new WorkItemSelectionDialog( parent, projectArea, true );
      return dialog.GetMultipleWorkItems();
    }

    /// <summary>
    /// Gets a list of selected work items
    /// </summary>
    public List<WorkItemSummary> GetResults()
    {
      List<WorkItemSummary> results = new List<WorkItemSummary>();      

      // The creation path shows the wizard and the creation dialog only after this dialog has
      // closed, when a caller asks for results.
      if ( this.isWorkItemCreation )
      {         
        WorkItemSummary creationResult = this.CreateNewWorkItem();
        if ( creationResult != null )
        {
          results.Add( creationResult );
        }
      }
      else
      {
        results = this.workItemSelectionUserControl.GetWorkItems();
      }

      // write result to history
      WorkItemSelector.AddToHistory( results );

      return results;
    }

    /// <summary>
    /// Set the dialog to load before work item creation
    /// </summary>
    /// <param name="_preCreation"></param>
    public void SetPreCreation( bool _preCreation )
    {
      preCreation = _preCreation;
    }

    /// <summary>
    /// Set the dialog to load post work item creation
    /// </summary>
    /// <param name="_postCreation"></param>
    public void SetPostCreation( bool _postCreation )
    {
      postCreation = _postCreation;
    }

    public void SetWindowStyle( WindowStyle style)
    {
      this.WindowStyle = style;
    }    

    /// <summary>
    /// Creates a new work item.
    /// </summary>
    /// <returns></returns>
    private WorkItemSummary CreateNewWorkItem()
    {  
      if ( this.projectArea == null )
      {
        MessageDialog.Info( this.parentObject, this.Title, WorkItemUIResources.LighweightWorkItemCreator_CONTEXT_PROJECTAREA_NULL );
        return null;
      }

      // When the pre- or post-creation flag is set, creation is skipped and the result list stays
      // empty.
      if ( this.preCreation )
      {
        return null;
      }

      if ( this.postCreation )
      {
        return null;
      }

      //Obtain if a work item type needs to be added
      NewWorkItemWizardMain wizardDialog = new NewWorkItemWizardMain( this.parentObject, this.projectArea );
      WorkItemType workItemType = null;

      WPFUtil.ShowModalDialog( wizardDialog );
      if ( wizardDialog.DialogResult == true )
      {
        // The wizard may change the project area; the context below is built from the updated
        // area.
        this.workItemSelectionUserControl.SetProjectArea( wizardDialog.ProjectArea );
        workItemType = wizardDialog.Type;        
      }
      else
      {
        return null;
      }

      //Create the lightweight context
      LightweightWorkItemCreationContext context = new LightweightWorkItemCreationContext( this.projectArea );
     
      // This check can fail only if the wizard left the project area null after the earlier check
      // passed.
      if ( !context.IsProjectAreaSet )
      {
        throw new Exception( WorkItemUIResources.LighweightWorkItemCreator_CONTEXT_PROJECTAREA_NULL );
      }

      // The wizard is never null at this point, so the type is always set from the wizard's
      // choice.
      if ( wizardDialog != null )
      {
        context.WorkItemType = new com.ibm.team.workitem.query.rest.dto.UIItemDTO()
         {
           Id = workItemType.Identifier,
           Label = workItemType.DisplayName,
           IsArchived = false
         };
      }

      //Call the Lightweight creator
      {
        LightweightWorkItemCreationDialog dialog = new LightweightWorkItemCreationDialog( this.parentObject, context );

        WPFUtil.ShowModalDialog( dialog );
        if ( dialog.DialogResult == true )
        {
          return dialog.CreatedWorkItem;
        }

        return null;
      }
    }
  }
}
