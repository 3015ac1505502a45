namespace com.ibm.team.workitem.ui
{
	/// <summary>
	/// These ids must match the command table in the menu resource; changing one breaks the binding
	/// to its button.
	/// </summary>
	internal static class PkgCmdIDList
	{
		//Work Items menu or toolbar commands
		public const uint cmdidWorkItems = 0x101;
		/// <summary>
		/// Defined but not registered by the package's Initialize.
		/// </summary>
		public const uint cmdidWebUI = 0x102;
		public const uint cmdidAssociateWI = 0x103;

       // Toolbar commands for Current Work Item
        public const uint cmdidActiveWorkToolbar = 0x105;
	}
}
