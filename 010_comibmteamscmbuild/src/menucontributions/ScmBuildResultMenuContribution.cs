/*
 * Builds the context-menu entries for selected build results: opening the build's repository
 * workspace or snapshot, abandoning or cancelling it, comparing it with a workspace, stream, the
 * latest in stream or another build, creating a stream or workspace from it, showing its changes,
 * deleting it and tagging it. Every item pairs a command from ScmBuildCommands with a matching
 * binding from ScmBuildCommandHandler and carries the selected wrapper, or for the build
 * comparison the whole selection, as its parameter. Items are placed through MenuGroup and given a
 * Relevance value. The full set is added for any non-empty selection of build results, and
 * IsEnabled decides which of them can run for the current count.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.ui;
using com.ibm.team.build.util;
using com.ibm.team.foundation.ui.contributionloader;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.build.commands;
using com.ibm.team.scm.ui;


namespace com.ibm.team.scm.build.menucontributions
{
   internal class ScmBuildResultMenuContribution: MenuContributionExtension  
    {

       /// <summary>
       /// Passes BuildResultWrapper to the base; CreateMenuItems separately checks that each
       /// selected element is of that type.
       /// </summary>
       public ScmBuildResultMenuContribution(): base(typeof(BuildResultWrapper))
        {

        }

       public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
       {
           // An empty or mixed selection yields no items, and requiring Count > 0 keeps
           // SelectedElements[0] valid for every item below. Unlike the build-definition
           // contribution, several results still produce the menu: selecting three results adds
           // all twelve items but leaves each disabled, since none is enabled for a count of
           // three.
           if (selection.Count > 0 && selection.AreAllOfType(typeof(BuildResultWrapper)))  
           {
               ContributedMenuItem openRepoWorkspace = new ContributedMenuItem();
               openRepoWorkspace.SnapsToDevicePixels = true;
               openRepoWorkspace.Header = BuildUIResourceUtil.OpenRepoWorkspace_Menu;
               openRepoWorkspace.MenuGroup = MenuGroup.BUILD_RESULT_OPEN;
               openRepoWorkspace.SnapsToDevicePixels = true;
               // Single-result actions are shown disabled for a multi-selection rather than left
               // out, so this contribution always adds the same twelve items in the same groups.
               openRepoWorkspace.IsEnabled = selection.Count == 1;
               openRepoWorkspace.Relevance = 99;
              
               openRepoWorkspace.Command = ScmBuildCommands.OpenRepoWorkspace;
               // Only the first selected wrapper is passed; because IsEnabled requires a count of
               // one, that is the single result the user picked whenever the command can run.
               openRepoWorkspace.CommandParameter = selection.SelectedElements[0];
               openRepoWorkspace.CommandBindings.Add(ScmBuildCommandHandler.CreateOpenRepoWorkspaceCommandBinding());
               result.Add(openRepoWorkspace);

               ContributedMenuItem openBuildSnapshot = new ContributedMenuItem();
               openBuildSnapshot.SnapsToDevicePixels = true;
               openBuildSnapshot.Header = BuildUIResourceUtil.OpenBuildSnapshot_Menu;
               openBuildSnapshot.MenuGroup = MenuGroup.BUILD_RESULT_OPEN;
               openBuildSnapshot.SnapsToDevicePixels = true;
               openBuildSnapshot.IsEnabled = selection.Count == 1;
               // 98 sits just below the workspace item's 99 within the same BUILD_RESULT_OPEN
               // group.
               openBuildSnapshot.Relevance = 98;
               
               openBuildSnapshot.Command = ScmBuildCommands.OpenBuildSnapshot;
               openBuildSnapshot.CommandParameter = selection.SelectedElements[0];
               openBuildSnapshot.CommandBindings.Add(ScmBuildCommandHandler.CreateOpenBuildSnapshotCommandBinding());
               result.Add(openBuildSnapshot);


               // Abandon and cancel share the BUILD_RESULT_MODIFY group, with abandon at 220 and
               // cancel at 210; only cancel gets an icon.
               ContributedMenuItem abandonBuild = new ContributedMenuItem();
               abandonBuild.Header = BuildUIResourceUtil.AbandonBuild_Menu;
               abandonBuild.MenuGroup = MenuGroup.BUILD_RESULT_MODIFY;
               abandonBuild.SnapsToDevicePixels = true;
               abandonBuild.Relevance = 220;
               abandonBuild.IsEnabled = selection.Count == 1;
           
               abandonBuild.Command = ScmBuildCommands.AbandonBuild;
               abandonBuild.CommandParameter = selection.SelectedElements[0];
               abandonBuild.CommandBindings.Add(ScmBuildCommandHandler.CreateAbandonBuildCommandBinding());
               result.Add(abandonBuild);

               ContributedMenuItem cancelBuild = new ContributedMenuItem();
               cancelBuild.Header = BuildUIResourceUtil.CancelBuild_Menu;
               cancelBuild.Icon = BuildImageCollection.GetImage(BuildImageCollection.CANCEL_BUILD);
               cancelBuild.MenuGroup = MenuGroup.BUILD_RESULT_MODIFY;
               cancelBuild.SnapsToDevicePixels =  true;
               cancelBuild.Relevance = 210;
               cancelBuild.IsEnabled = selection.Count == 1;
               cancelBuild.Command = ScmBuildCommands.CancelBuild;
               cancelBuild.CommandParameter = selection.SelectedElements[0];
               cancelBuild.CommandBindings.Add(ScmBuildCommandHandler.CreateCancelBuildCommandBinding());
               result.Add(cancelBuild);

               // Shares Relevance 200 and the BUILD_RESULT_COMPARE group with the latest-in-stream
               // item below; the two differ only in header, command and binding.
               ContributedMenuItem compareWithWorkspaceOrStream = new ContributedMenuItem();
               compareWithWorkspaceOrStream.Header = BuildUIResourceUtil.CompareWithWorkspaceOrStream_Menu;
               compareWithWorkspaceOrStream.MenuGroup = MenuGroup.BUILD_RESULT_COMPARE; 
               compareWithWorkspaceOrStream.SnapsToDevicePixels = true;
               compareWithWorkspaceOrStream.Relevance = 200;
               compareWithWorkspaceOrStream.IsEnabled = selection.Count == 1;
               compareWithWorkspaceOrStream.Command = ScmBuildCommands.CompareWithWorkspaceOrStream;
               compareWithWorkspaceOrStream.CommandParameter = selection.SelectedElements[0];
               compareWithWorkspaceOrStream.CommandBindings.Add(ScmBuildCommandHandler.CreateCompareWithWorkspaceOrStreamCommandBinding());
               result.Add(compareWithWorkspaceOrStream);

               ContributedMenuItem compareWithLatestInStream = new ContributedMenuItem();
               compareWithLatestInStream.Header = BuildUIResourceUtil.CompareWithLatestInStream_Menu;
               compareWithLatestInStream.MenuGroup = MenuGroup.BUILD_RESULT_COMPARE;
               compareWithLatestInStream.SnapsToDevicePixels = true;
               compareWithLatestInStream.Relevance = 200;
               compareWithLatestInStream.IsEnabled = selection.Count == 1;
               compareWithLatestInStream.Command = ScmBuildCommands.CompareWithLatestInStream;
               compareWithLatestInStream.CommandParameter = selection.SelectedElements[0];
               compareWithLatestInStream.CommandBindings.Add(ScmBuildCommandHandler.CreateCompareWithLatestInStreamCommandBinding());
               result.Add(compareWithLatestInStream);

               // The one item that works on two results: it is enabled only when exactly two are
               // selected, so with one result selected it appears disabled, and with two every
               // other item is disabled while this one is enabled.
               ContributedMenuItem compareBuilds = new ContributedMenuItem();
               compareBuilds.Header = BuildUIResourceUtil.CompareBuilds_Menu;
               compareBuilds.MenuGroup = MenuGroup.BUILD_RESULT_COMPARE;
               compareBuilds.SnapsToDevicePixels = true;
               compareBuilds.Relevance = 199;
               compareBuilds.IsEnabled = selection.Count == 2;
               compareBuilds.Command = ScmBuildCommands.CompareBuilds;
               // The whole SelectedElements collection is passed instead of its first element, so
               // the compare handler receives both builds.
               compareBuilds.CommandParameter = selection.SelectedElements;
               compareBuilds.CommandBindings.Add(ScmBuildCommandHandler.CreateCompareBuildResultCommandBinding());
               result.Add(compareBuilds);

               // Stream creation, workspace creation and show changes continue the descending run
               // 198, 197, 196 below compare builds at 199 in the same group.
               ContributedMenuItem createStreamFromBuild = new ContributedMenuItem();
               createStreamFromBuild.Header = BuildUIResourceUtil.NewStreamFromBuild_Menu;
               // These icons come from SCMImageCollection by file name, unlike the build icons
               // taken from BuildImageCollection constants.
               createStreamFromBuild.Icon = SCMImageCollection.GetImage("new_strm_pal16.gif");
               createStreamFromBuild.MenuGroup = MenuGroup.BUILD_RESULT_COMPARE;
               createStreamFromBuild.SnapsToDevicePixels = true;
               createStreamFromBuild.Relevance = 198;
               createStreamFromBuild.IsEnabled = selection.Count == 1;
               createStreamFromBuild.Command = ScmBuildCommands.CreateNewStream;
               createStreamFromBuild.CommandParameter = selection.SelectedElements[0];
               createStreamFromBuild.CommandBindings.Add(ScmBuildCommandHandler.CreateNewStreamCommandBinding());
               result.Add(createStreamFromBuild);


               ContributedMenuItem createWorkspaceFromBuild = new ContributedMenuItem();
               createWorkspaceFromBuild.Header = BuildUIResourceUtil.NewWorksapceFromBuild_Menu;
               createWorkspaceFromBuild.Icon = SCMImageCollection.GetImage("new_wrksp_pal16.gif");
               createWorkspaceFromBuild.MenuGroup = MenuGroup.BUILD_RESULT_COMPARE;
               createWorkspaceFromBuild.SnapsToDevicePixels = true;
               createWorkspaceFromBuild.Relevance = 197;
               createWorkspaceFromBuild.IsEnabled = selection.Count == 1;
               createWorkspaceFromBuild.Command = ScmBuildCommands.NewWorksapceFromBuild;
               createWorkspaceFromBuild.CommandParameter = selection.SelectedElements[0];
               createWorkspaceFromBuild.CommandBindings.Add(ScmBuildCommandHandler.CreateNewWorkspaceCommandBinding());
               result.Add(createWorkspaceFromBuild);

               ContributedMenuItem showChangesforBuild = new ContributedMenuItem();
               showChangesforBuild.Header = BuildUIResourceUtil.ShowChangesForBuild_Menu;
               showChangesforBuild.Icon = SCMImageCollection.GetImage("change_obj.gif");
               showChangesforBuild.MenuGroup = MenuGroup.BUILD_RESULT_COMPARE;             
               showChangesforBuild.SnapsToDevicePixels = true;
               showChangesforBuild.Relevance = 196;
               showChangesforBuild.IsEnabled = selection.Count == 1;
               showChangesforBuild.Command = ScmBuildCommands.ShowChangesForBuild;
               showChangesforBuild.CommandParameter = selection.SelectedElements[0];
               showChangesforBuild.CommandBindings.Add(ScmBuildCommandHandler.CreateShowChangesCommandBinding());
               result.Add(showChangesforBuild);

               // Delete and tag form the BUILD_RESULT_DELETE group; tag is added after delete but
               // carries the higher Relevance, 195 against 194.
               ContributedMenuItem deleteBuildResult = new ContributedMenuItem();
               deleteBuildResult.Header = BuildUIResourceUtil.DeleteBuildResult_Menu;
               deleteBuildResult.Icon = BuildImageCollection.GetImage(BuildImageCollection.DELETE_BUILD);
               deleteBuildResult.MenuGroup = MenuGroup.BUILD_RESULT_DELETE;
               deleteBuildResult.SnapsToDevicePixels = true;
               deleteBuildResult.Relevance = 194;
               // Deleting acts on the one selected result only; a multi-selection leaves the item
               // disabled, so there is no bulk delete from this menu.
               deleteBuildResult.IsEnabled = selection.Count == 1;
               deleteBuildResult.Command = ScmBuildCommands.DeleteBuildResult;
               deleteBuildResult.CommandParameter = selection.SelectedElements[0];
               deleteBuildResult.CommandBindings.Add(ScmBuildCommandHandler.CreateDeleteBuildResultCommandBinding());
               result.Add(deleteBuildResult);

               ContributedMenuItem tagBuildResult = new ContributedMenuItem();
               tagBuildResult.Header = BuildUIResourceUtil.TagBuildResult_Menu;
               tagBuildResult.MenuGroup = MenuGroup.BUILD_RESULT_DELETE;
               tagBuildResult.SnapsToDevicePixels = true;
               tagBuildResult.Relevance = 195;
               tagBuildResult.IsEnabled = selection.Count == 1;
               tagBuildResult.Command = ScmBuildCommands.TagBuildResult;
               tagBuildResult.CommandParameter = selection.SelectedElements[0];
               tagBuildResult.CommandBindings.Add(ScmBuildCommandHandler.CreateTagBuildResultCommandBinding());
               result.Add(tagBuildResult);

           }
       }
       
    }
}
