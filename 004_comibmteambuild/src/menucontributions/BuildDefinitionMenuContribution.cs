/*
 * Contributes five entries to a build definition's context menu: show build results, open latest
 * build details, search tagged builds, request build and subscribe to the build feed. Each entry
 * gets the selected definition as its command parameter and carries its own command binding.
 */
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.commands;
using com.ibm.team.build.resources;
using com.ibm.team.build.ui;
using com.ibm.team.build.util;
using com.ibm.team.foundation.ui.registry;
using System.Collections.Generic;

namespace com.ibm.team.build.menucontributions
{
    class BuildDefinitionMenuContribution : MenuContribution
    {

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            // Nothing is added unless the selection is exactly one BuildDefinitionWrapper. A
            // multiple or mixed selection leaves result unchanged, which is why
            // SelectedElements[0] below is always the only element.
            if (!selection.AreAllOfType(typeof(BuildDefinitionWrapper)) || selection.Count != 1)
            {
                return;
            }

            // The five entries are built the same way; only the command, header, binding factory,
            // group and relevance differ.
            ContributedMenuItem uiItem_SBR = new ContributedMenuItem();
            uiItem_SBR.SnapsToDevicePixels = true;
            uiItem_SBR.Command = BuildUICommands.ShowBuildResults;
            uiItem_SBR.CommandParameter = selection.SelectedElements[0];
            uiItem_SBR.Header = BuildUIResources.ShowBuildResults_Menu;
            uiItem_SBR.CommandBindings.Add(BuildUICommandHandlers.CreateShowBuildResultsCommandBinding());
            uiItem_SBR.MenuGroup = MenuGroup.One;
            // The three group One entries get relevance 2000, 1999 and 1998, in the order they are
            // added.
            uiItem_SBR.Relevance = 2000;
            result.Add(uiItem_SBR);

            ContributedMenuItem uiItem_OLBD = new ContributedMenuItem();
            uiItem_OLBD.SnapsToDevicePixels = true;
            uiItem_OLBD.Command = BuildUICommands.OpenLatestBuildDetails;
            uiItem_OLBD.CommandParameter = selection.SelectedElements[0];
            uiItem_OLBD.Header = BuildUIResources.OpenLatestBuildDetails_Menu;
            uiItem_OLBD.CommandBindings.Add(BuildUICommandHandlers.CreateOpenLatestBuildDetailsCommandBinding());
            uiItem_OLBD.MenuGroup = MenuGroup.One;
            uiItem_OLBD.Relevance = 1999;
            result.Add(uiItem_OLBD);

            ContributedMenuItem uiItem_STB = new ContributedMenuItem();
            uiItem_STB.SnapsToDevicePixels = true;
            uiItem_STB.Command = BuildUICommands.SearchForTaggedBuilds;
            uiItem_STB.CommandParameter = selection.SelectedElements[0];
            uiItem_STB.Header = BuildUIResources.SearchForTaggedBuilds_Menu;
            uiItem_STB.CommandBindings.Add(BuildUICommandHandlers.CreateSearchTaggedBuildDetailsCommandBinding());
            uiItem_STB.MenuGroup = MenuGroup.One;
            uiItem_STB.Relevance = 1998;
            result.Add(uiItem_STB);

            ContributedMenuItem uiItem_RB = new ContributedMenuItem();
            uiItem_RB.SnapsToDevicePixels = true;
            uiItem_RB.Command = BuildUICommands.RequestBuild;
            // Request Build is the only entry here with an icon. It sits in PreferredThree with
            // relevance 10, and its header comes from BuildUIResourceUtil rather than
            // BuildUIResources.
            uiItem_RB.Icon = BuildImageCollection.GetImage(BuildImageCollection.REQUEST_BUILD);
            uiItem_RB.CommandParameter = selection.SelectedElements[0];
            uiItem_RB.Header = BuildUIResourceUtil.RequestBuild_Menu;
            uiItem_RB.CommandBindings.Add(BuildUICommandHandlers.CreateRequestBuildCommandBinding());
            uiItem_RB.MenuGroup = MenuGroup.PreferredThree;
            uiItem_RB.Relevance = 10;
            result.Add(uiItem_RB);

            ContributedMenuItem uiItem_SBF = new ContributedMenuItem();
            uiItem_SBF.SnapsToDevicePixels = true;
            uiItem_SBF.Command = BuildUICommands.SubscribeToBuildFeed;
            uiItem_SBF.CommandParameter = selection.SelectedElements[0];
            uiItem_SBF.Header = BuildUIResources.SubscribeToBuildFeed_Menu;
            uiItem_SBF.CommandBindings.Add(BuildUICommandHandlers.CreateSubscribeToBuildFeedCommandBinding());
            // No Relevance is set for this entry, so it keeps the ContributedMenuItem default.
            uiItem_SBF.MenuGroup = MenuGroup.One;
            result.Add(uiItem_SBF);
        }
    }
}
