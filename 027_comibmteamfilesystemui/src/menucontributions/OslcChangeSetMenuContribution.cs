/*
 * Builds the related artifacts context menu for a selection of change sets. CreateMenuItems adds
 * nothing unless every selected element is a change set wrapper. Otherwise it creates one
 * top-level item and fills it with three sub-items, for opening, associating and removing change
 * requests, each bound to a handler built for the same selection. The three helpers follow one
 * pattern: copy the selected elements into a list, build the handler on the parent view, and
 * attach that handler's command and binding to a new sub-item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.filesystem.client.operations;
using System.Windows.Controls;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui.handlers;

namespace com.ibm.team.filesystem.ui.menucontributions
{
    public class OslcChangeSetMenuContribution : MenuContribution
    {
        public override void CreateMenuItems(Selection selection, System.Collections.Generic.ICollection<ContributedMenuItem> result)
        {
            ContributedMenuItem item;

            // A mixed selection, or one without any change sets, gets no menu at all.
            if(!selection.AreAllOfType(typeof(ChangeSetWrapper)))
            {
                return;
            }

            item = new ContributedMenuItem();
            item.Header = FilesystemUIResources.RelatedArtifacts_Menu;
            item.MenuGroup = MenuGroup.GLOBAL;
            item.Relevance = 9;
            item.IsEnabled = true;

            // Sub-items are added in the order open, associate, remove, and are given the
            // relevance values 101, 100 and 99.
            AddOpenArtifactsSubMenus(item, selection);
            AddRelatedArtifactSubMenus(item, selection);
            RemoveRelatedArtifactSubMenus(item, selection);
            result.Add(item);
        }

		private static void AddOpenArtifactsSubMenus(ItemsControl item, Selection selection)
        {
            List<ChangeSetWrapper> changeSets;

            // Each element is cast with as. The type check in CreateMenuItems ensures none of
            // these becomes null when called from there.
            changeSets = new List<ChangeSetWrapper>(selection.SelectedElements.Length);
            foreach(Object element in selection.SelectedElements)
            {
                changeSets.Add(element as ChangeSetWrapper);
            }
            try
            {
                OpenChangeRequestHandler handler;

                // The handler is given its own array of the selected change sets, so it acts on
                // the selection as it was when the menu was built.
                handler= new OpenChangeRequestHandler(selection.ParentView, changeSets.ToArray());
                try
                {
                    ContributedMenuItem subItem;
                    
                    subItem= new ContributedMenuItem();
                    subItem.Header = FilesystemUIResources.OpenChangeRequests_Menu;
                    subItem.MenuGroup = MenuGroup.GLOBAL;
                    subItem.Relevance = 101;
                    subItem.IsEnabled = true;
                    // Command and binding come from the same handler instance, so choosing the
                    // sub-item routes to that handler.
                    subItem.Command = handler.Command;
                    subItem.CommandBindings.Add(handler.Binding);
                    item.Items.Add(subItem);
                }
                finally
                {
                }
            }
            finally
            {
            }
        }

		/// <summary>
		/// Same pattern as above, for associating a change request with the selected change sets.
		/// </summary>
		private static void AddRelatedArtifactSubMenus(ItemsControl item, Selection selection)
        {
            List<ChangeSetWrapper> changeSets;

            changeSets = new List<ChangeSetWrapper>(selection.SelectedElements.Length);
            foreach(Object element in selection.SelectedElements)
            {
                changeSets.Add(element as ChangeSetWrapper);
            }
            try
            {
                AssociateChangeRequestHandler handler;

                handler = new AssociateChangeRequestHandler(selection.ParentView, changeSets.ToArray());
                try
                {
                    ContributedMenuItem subItem;
                    
                    subItem = new ContributedMenuItem();
                    subItem.Header = FilesystemUIResources.AssociateChangeRequest_Menu;
                    subItem.MenuGroup = MenuGroup.GLOBAL;
                    subItem.Relevance = 100;
                    subItem.IsEnabled = true;
                    subItem.Command = handler.Command;
                    subItem.CommandBindings.Add(handler.Binding);
                    item.Items.Add(subItem);
                }
                finally
                {
                }
            }
            finally
            {
            }
        }

		/// <summary>
		/// Same pattern again, for removing change request links from the selected change sets.
		/// </summary>
		private static void RemoveRelatedArtifactSubMenus(ItemsControl item, Selection selection)
        {
            List<ChangeSetWrapper> changeSets;

            changeSets = new List<ChangeSetWrapper>(selection.SelectedElements.Length);
            foreach(Object element in selection.SelectedElements)
            {
                changeSets.Add(element as ChangeSetWrapper);
            }
            try
            {
                RemoveChangeRequestHandler handler;

                handler = new RemoveChangeRequestHandler(selection.ParentView, changeSets.ToArray());
                try
                {
                    ContributedMenuItem subItem;
                    
                    subItem = new ContributedMenuItem();
                    subItem.Header = FilesystemUIResources.RemoveChangeRequestsCmd;
                    subItem.MenuGroup = MenuGroup.GLOBAL;
                    subItem.Relevance = 99;
                    subItem.IsEnabled = true;
                    subItem.Command = handler.Command;
                    subItem.CommandBindings.Add(handler.Binding);
                    item.Items.Add(subItem);
                }
                finally
                {
                }
            }
            finally
            {
            }
        }
    }
}
