/*
 * Adds a single request-build item to the context menu of a build definition, and on construction
 * installs ScmBuildProvider as the static provider that RequestBuildProvider hands out.
 * CreateMenuItems ties the item to ScmBuildCommands.RequestBuild together with a binding from
 * ScmBuildCommandHandler, so choosing it runs that handler on the selected definition.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.menucontributions;
using com.ibm.team.build.ui;
using com.ibm.team.build.util;
using com.ibm.team.foundation.ui.contributionloader;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.build.commands;


namespace com.ibm.team.scm.build.menucontributions
{

    internal class ScmBuildDefinitionMenuContribution: MenuContributionExtension  
    {

        public ScmBuildDefinitionMenuContribution(): base(typeof(BuildDefinitionWrapper))
        {
            // The build UI's own request build (and its editing of workspace properties) asks
            // this part's provider for the dialog.
            RequestBuildProvider.BuildProvider = new ScmBuildProvider();
        }
        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            // Only an exact single selection of build definitions gets the item; an empty, mixed
            // or multiple selection adds nothing, which also keeps SelectedElements[0] in range.
            if (selection.Count == 1 && selection.AreAllOfType(typeof(BuildDefinitionWrapper)))
            {
                ContributedMenuItem requestBuild = new ContributedMenuItem();
                requestBuild.SnapsToDevicePixels = true;
                requestBuild.Command = ScmBuildCommands.RequestBuild;
                requestBuild.Icon = BuildImageCollection.GetImage(BuildImageCollection.REQUEST_BUILD);
                // The selected definition wrapper becomes the parameter the request-build handler
                // receives.
                requestBuild.CommandParameter = selection.SelectedElements[0];
                requestBuild.Header = BuildUIResourceUtil.RequestBuild_Menu;
                requestBuild.CommandBindings.Add(ScmBuildCommandHandler.CreateRequestBuildCommandBinding());
                requestBuild.MenuGroup = MenuGroup.BUILD_DEFINITION;
                requestBuild.Relevance = 10;
                result.Add(requestBuild);
            }
        }
       
    }
}
