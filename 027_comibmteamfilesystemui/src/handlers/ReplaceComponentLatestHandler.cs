/*
 * Turns a list of component wrappers into one replace-component update. Each wrapper whose
 * describing DTO is a ComponentSyncDTO gives one parameter set. That set makes the wrapper's own
 * workspace the target and the sync DTO's target repository and workspace the source. Failure
 * prompts come from the base class.
 */
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.scm.common.wrappers;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Input;

namespace com.ibm.team.filesystem.ui.handlers
{
	public class ReplaceComponentLatestHandler : ReplaceComponentHandler
	{	
        private readonly List<ComponentWrapper> wrappers;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="parentControl">the control over which to display popups.</param>
		public ReplaceComponentLatestHandler(DependencyObject parentControl, List<ComponentWrapper> wrappers) 
			: base(parentControl)
		{
			// The list is kept by reference, not copied. A null or empty list is allowed here and
			// only makes CreateOperation return null.
			this.wrappers = wrappers;
		}
		
		/// <see cref="OperationCommandHandler.CreateOperation" />
		protected override AbstractOperation CreateOperation(Object sender, ExecutedRoutedEventArgs ea) {
            if (wrappers == null || wrappers.Count == 0)
			{
                return null; 
			}
			
			List<ParmsWorkspaceReplaceWithWorkspace> parms = new List<ParmsWorkspaceReplaceWithWorkspace>(wrappers.Count);
            foreach (ComponentWrapper wrapper in wrappers)
			{
                // Wrappers with no DTO, or with a different DTO type, are skipped without notice.
                // For example, three wrappers of which one holds another DTO type give two
                // parameter sets.
                if (wrapper.DescribingDTO != null && wrapper.DescribingDTO is ComponentSyncDTO)
                { 
					ParmsWorkspaceReplaceWithWorkspace p = new ParmsWorkspaceReplaceWithWorkspace();
					p.workspace = new ParmsWorkspace();
					p.workspace.repositoryUrl = wrapper.RepositoryURL;
					p.workspace.workspaceItemId = wrapper.WorkspaceId;
					p.sourceWorkspace = new ParmsWorkspace();
					p.sourceWorkspace.repositoryUrl = ((ComponentSyncDTO) wrapper.DescribingDTO).TargetRepositoryUrl;
					String j = ((ComponentSyncDTO) wrapper.DescribingDTO).TargetWorkspaceItemId;
					p.sourceWorkspace.workspaceItemId = j;
					// Each parameter set names a single component. Two components from the same
					// workspace pair therefore become two entries, not one entry with two ids.
					p.componentItemIds = new String[] { wrapper.ComponentId };
					parms.Add(p);
                }
			}
			
			// This is reached when every wrapper was skipped. The handler then returns null, as it
			// does for an empty list.
			if (parms.Count == 0)
			{
                return null;
			}
			return new WorkspaceUpdateByReplaceComponentOperation(null, parms);
		}
	}
}
