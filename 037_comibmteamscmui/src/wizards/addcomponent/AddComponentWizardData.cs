/*
 * Holds the add-component wizard's state. It passes the repository, workspace and events key to
 * the shared selection-wizard data, records whether this run replaces a component and which one,
 * and sets the first page's summary text and the wizard title to the replace or add wording,
 * chosen only by the replaceComponent flag.
 */
using System;
using System.Windows.Controls;

using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.ui.wizards.selectionwizard;

using com.ibm.team.scm.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.scm.ui.wizards.addcomponent
{
	public class AddComponentWizardData: SelectionWizardData
	{
        public AddComponentWizardData(ITeamRepository repository, Workspace workspace, String eventsKey, ComponentWorkingCopy componentToReplace, bool replaceComponent, bool editorContext)
            : base(repository, workspace, eventsKey)
        {
            EditorContext = editorContext;
            ReplaceComponent = replaceComponent;
            ComponentToReplace = componentToReplace;

            if (replaceComponent)
            {
                this.summary_page_1 = ScmUILibrary_VSResources.REPLACEMENT_COMPONENT_SOURCE;
                title = ScmUILibrary_VSResources.REPLACE_COMPONENT_TITLE;
            }
            else
            {
                summary_page_1 = ScmUILibrary_VSResources.ChooseComponentLocationMessage;
                title = ScmUILibrary_VSResources.ADD_COMPONENT_TITLE;
            }

        }

	}
	
}
