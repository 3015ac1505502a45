/*
 * Declares the WPF routed commands for build actions, plus two data holders for requesting and
 * tagging builds. Each command has a fixed name, display text from BuildUIResourceUtil, and
 * ScmBuildCommands as its owner type. The commands are static fields, so each exists once per
 * process and every binding refers to the same instance. BuildReqDataWrapper carries a build
 * definition with a personal-build flag and property changes, and TaggingBuildDataWrapper pairs a
 * build result with tag text.
 */
using System.Collections.Generic;
using System.Windows.Input;
using com.ibm.team.build.ui;

namespace com.ibm.team.scm.build.commands
{
    public class ScmBuildCommands
    {
        public static RoutedUICommand CompareBuilds = new RoutedUICommand("CompareBuilds", BuildUIResourceUtil.CompareBuilds, typeof(ScmBuildCommands) );
        public static RoutedUICommand CompareWithWorkspaceOrStream = new RoutedUICommand("CompareWithWorkspaceOrStream", BuildUIResourceUtil.CompareWithWorkspaceOrStream, typeof(ScmBuildCommands) );
        public static RoutedUICommand CompareWithLatestInStream = new RoutedUICommand("CompareWithLatestInStream", BuildUIResourceUtil.CompareWithLatestInStream, typeof(ScmBuildCommands));
        /// <summary>
        /// A command name need not match its field; for example, CreateNewStream is named
        /// "CreateNewStreamFromBuild". Command bindings match on the instance, so the name only
        /// identifies it.
        /// </summary>
        public static RoutedUICommand CreateNewStream = new RoutedUICommand("CreateNewStreamFromBuild", BuildUIResourceUtil.NewStreamFromBuild, typeof(ScmBuildCommands) );
        public static RoutedUICommand NewWorksapceFromBuild = new RoutedUICommand("CreateNewWorksapceFromBuild", BuildUIResourceUtil.NewWorksapceFromBuild, typeof(ScmBuildCommands));
        public static RoutedUICommand ShowChangesForBuild = new RoutedUICommand("ShowChangesForBuild", BuildUIResourceUtil.ShowChangesForBuild, typeof(ScmBuildCommands));
        public static RoutedUICommand RequestBuild = new RoutedUICommand("RequestBuild", BuildUIResourceUtil.RequestBuild, typeof(ScmBuildCommands));
		public static RoutedUICommand AbandonBuild = new RoutedUICommand("AbandonBuild", BuildUIResourceUtil.AbandonBuild, typeof(ScmBuildCommands));
		/// <summary>
		/// Cancel, delete and tag take their text from resource entries ending in _Menu, unlike the
		/// other commands.
		/// </summary>
		public static RoutedUICommand CancelBuild = new RoutedUICommand("CancelBuild", BuildUIResourceUtil.CancelBuild_Menu, typeof(ScmBuildCommands));
        public static RoutedUICommand DeleteBuildResult = new RoutedUICommand("DeleteBuild", BuildUIResourceUtil.DeleteBuildResult_Menu, typeof(ScmBuildCommands));
		public static RoutedUICommand TagBuildResult = new RoutedUICommand("TagBuildResult", BuildUIResourceUtil.TagBuildResult_Menu, typeof(ScmBuildCommands));
		public static RoutedUICommand OpenRepoWorkspace = new RoutedUICommand("OpenRepositoryWorkspace", BuildUIResourceUtil.OpenRepoWorkspace, typeof(ScmBuildCommands)); 
		public static RoutedUICommand OpenBuildSnapshot = new RoutedUICommand("OpenBuildSnapshot", BuildUIResourceUtil.OpenBuildSnapshot, typeof(ScmBuildCommands));
    }

    class BuildReqDataWrapper
    {
        public com.ibm.team.build.client.wrappers.BuildDefinitionWrapper Wrapper
		{
			get;
            set;
		}

		/// <summary>
		/// RepoURL and DefintionID read through Wrapper on every access, so they throw
		/// NullReferenceException when Wrapper is null.
		/// </summary>
		public string RepoURL
		{
			get
			{
                return Wrapper.RepositoryURL;
			}
		}

		public string DefintionID
		{
			get
			{
                return Wrapper.Id;
			}
        }

		public bool PersonalBuild
		{
			get;
			set;
		}



        /// <summary>
        /// These lists start out null because the constructor never sets them, so callers must
        /// assign them before reading.
        /// </summary>
        public List<com.ibm.team.build.client.wrappers.BuildPropertyData> NewModifiedProperties
		{
			get;
			set;
		}

		public List<com.ibm.team.build.client.wrappers.BuildPropertyData> RemovedProperties
		{
			get;
            set;
		}

        /// <summary>
        /// Sets only Wrapper and accepts null, so PersonalBuild starts false.
        /// </summary>
        public BuildReqDataWrapper(com.ibm.team.build.client.wrappers.BuildDefinitionWrapper wrapper)
        {
			Wrapper = wrapper;
			
		}
        
    }

	class TaggingBuildDataWrapper
	{
		public com.ibm.team.build.client.wrappers.BuildResultWrapper Wrapper
		{
			get;
			set;
		}

		public string Tag
		{
			get;
			set;
		}

		/// <summary>
		/// Wrapper and Tag both start null; callers fill them through the setters.
		/// </summary>
		public TaggingBuildDataWrapper()
		{

		}
	}
}
