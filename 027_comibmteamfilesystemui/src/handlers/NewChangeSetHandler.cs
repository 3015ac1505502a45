/*
 * Adds a "new change set" command to the pending changes view and offers it as a menu item in the
 * New group. The current tree selection decides both whether the command is enabled and what gets
 * created: one change set per selected component, all in a single operation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class NewChangeSetHandler : OperationCommandHandler, IMenuItemProvider
    {
        private readonly PendingChangesControl control;

        public NewChangeSetHandler(PendingChangesControl control) : base(control, PendingChangesCommands.NewChangeSet)
        {
        	this.control = control;
        }

        /// <summary>
        ///  Get the display title describing this action.
        /// </summary>
        public override String ActionTitle
        {
            get { return FilesystemUIResources.NewChangeSetTitle; }
        }

        protected override String ErrorMessage
        {
            get
            {
                return FilesystemUIResources.ProblemCreatingChangeSet;
            }
        }
        
		/// <summary>
		/// The menu item carries this handler's command binding, so choosing it runs
		/// CreateOperation below.
		/// </summary>
		public ContributedMenuItem GetContributedMenuItem()
		{
			return new ContributedMenuItem(){
				Command = PendingChangesCommands.NewChangeSet,			
				Header = PendingChangesCommands.NewChangeSet.Text,
				Icon = Icons.GetImage("images\\create_change.gif"),
				CommandBindings = { Binding },
				MenuGroup = MenuGroup.New,
				Relevance = 9
			};
		}

        #region internal methods
        protected override com.ibm.team.foundation.core.operations.AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
        	// Only items of type COMPONENT are collected and the rest are skipped. For example, a
        	// selection of two components and a file yields two components. With no selection, or
        	// no component in it, no operation is created.
        	List<TreeItem> items = control.GetSelectedItems();
            if (items == null || items.Count == 0)
            {
                return null;
            }

            // Create one change set object per component. This code is running when a change set can have more than one component so this a possibility.
            List<client.operations.ComponentArtifact> comps = new List<client.operations.ComponentArtifact>();
            foreach(TreeItem item in items)
            {
				if(item.Type == TreeItemType.COMPONENT)
				{
        			comps.Add(item.ToArtifact() as client.operations.ComponentArtifact);
				}
            }

            if(comps.Count == 0)
            {
                return null;
            }
        	
        	return new CreateChangeSetOperation(comps);
        }

        /// <summary>
        /// The command is disabled for an empty selection or when
        /// TreeItemsUtil.AreComponentsNotLocal reports true. A selection with no components can
        /// still enable it; CreateOperation then returns null.
        /// </summary>
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
        	List<TreeItem> items = control.GetSelectedItems();
        	if(items == null || items.Count == 0)
        	{
        		return false;
        	}
        	
        	// doesn't make sense if any of the selected components are not locally added
			if(TreeItemsUtil.AreComponentsNotLocal(items))
			{
				return false;
			}
			
			return true;
			
        }
        #endregion
    }
}
