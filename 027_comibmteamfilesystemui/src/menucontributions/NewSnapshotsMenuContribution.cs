/*
 * Adds a "new snapshot" entry to a context menu, but only when the selection is exactly one
 * workspace wrapper. The entry's command and command binding come from a CreateSnapshotHandler
 * built over the parent view, that workspace and the injected search view provider.
 */
using System.Collections.Generic;
using System.Windows.Automation;
using System.Windows.Controls;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.ui.menucontributions
{
    public class NewSnapshotsMenuContribution : MenuContribution
    {
        private readonly ISearchViewProvider searchViewProvider;

        public NewSnapshotsMenuContribution(ISearchViewProvider searchViewProvider) {
            this.searchViewProvider = searchViewProvider;
        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            // An empty selection can pass the type check, so the count test below is what rejects
            // it.
            if (! selection.AreAllOfType(typeof(WorkspaceWrapper)))
            {
                return;
            }
            if (selection.Count != 1) {
                return;
            }

            
            ContributedMenuItem cmi = new ContributedMenuItem();
            cmi.Header = FilesystemUIResources.NewSnapshot_Menu;
            cmi.MenuGroup = MenuGroup.NORMAL;
            cmi.Relevance = 19;
            cmi.Icon = Icons.GetImage("images\\create_snapshot.gif");

            var wrapper = selection.SelectedElements[0] as WorkspaceWrapper;

            // The handler owns the command; the menu item only reuses its command and binding.
            var newSnapshotsHandler = new CreateSnapshotHandler(selection.ParentView, wrapper, searchViewProvider);
            cmi.Command = newSnapshotsHandler.Command;
            cmi.CommandBindings.Add(newSnapshotsHandler.Binding);
            // A fixed automation id lets UI automation locate this item.
            AutomationProperties.SetAutomationId(cmi, "RtcNetFS_NewSnapshotsMenu");

            result.Add(cmi);   
        }
    }
}
