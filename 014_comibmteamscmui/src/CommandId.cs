namespace com.ibm.team.scm.ui
{
	/// <summary>
	/// Provides constant values for command contributions in this plugin.
	/// </summary>
	public static class CommandId
	{
		/// <summary>
		/// Command id for the add to source control command
		/// </summary>
		public const int icmdAddToSourceControl = 256;
		/// <summary>
		/// Command id for the disconnect command
		/// </summary>
		public const int icmdDisconnectFromJazz = 257;
		/// <summary>
		/// Command id for the deliver command
		/// </summary>
		public const int icmdDeliver = 258;

		/// <summary>
		/// Command id for the check-in command
		/// </summary>
		public const int icmdCheckin = 259;

		/// <summary>
		/// These values must match the command table entries the host loads; changing one breaks
		/// the menu binding.
		/// </summary>
		public const int icmdAccept = 260;

		public const int icmdUndo = 261;

		public const int icmdEachOther = 262;

		public const int icmdLocalHistory = 263;

		public const int icmdRemoteFile = 264;

		public const int icmdPrevious = 265;

		/// <summary>
		/// The numbers are not in a single run, so check for collisions before adding a new one.
		/// </summary>
		public const int icmdIgnore = 272;

		public const int icmdUnIgnore = 273;

		public const int icmdMoveInRepository = 290;

		public const int icmdLock = 291;

		public const int icmdUnlock = 292;

		public const int icmdRefresh = 293;

		public const int icmdAnnotate = 295;

		public const int icmdProperties = 296;

		/// <summary>
		/// Command id for Filesystem tool window.
		/// </summary>
		public const uint cmdidFilesystemClientPCToolWin = 274u;

		public const uint cmdidJazzSearch = 275u;

		/// <summary>
		/// Command id for File->Source Control menu, that contains all top level context relevant commands
		/// </summary>
		public const int imnuFileSourceControlMenu = 512;

		/// <summary>
		/// Jazz search menu 
		/// </summary>
		public const int imnuJazzSearchMenu = 528;

		/// <summary>
		/// Search changesets 
		/// </summary>
		public const int icmdSearchChangeSets = 276;

		/// <summary>
		/// Search Components
		/// </summary>
		public const int icmdSearchComponents = 277;

		/// <summary>
		/// Search Workspace
		/// </summary>
		public const int icmdSearchWorksapceStream = 278;

		/// <summary>
		/// Search snapshots
		/// </summary>
		public const int icmdSearchSnapshots = 289;

		/// <summary>
		/// Search locks
		/// </summary>
		public const int icmdSearchLocks = 294;

		/// <summary>
		/// The cmdid history view
		/// </summary>
		public const uint cmdidHistoryView = 279u;

		/// <summary>
		/// The icmd show history
		/// </summary>
		public const int icmdShowHistory = 280;

		public const uint cmdidChangesExplorerCommand = 281u;

		public const int icmdFileBrowser = 288;

		/// <summary>
		/// The cmdid sandbox tool window
		/// </summary>
		public const uint cmdidSandboxToolWindow = 297u;

		/// <summary>
		/// Icon index, not a command; it shares the same constant space.
		/// </summary>
		public const int iiconProductIcon = 400;
	}
}
