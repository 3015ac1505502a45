namespace com.ibm.team.workitem.ui.teamdashboard {

	/// <summary>
	/// Input for a project area team dashboard section.
	/// </summary>
	public struct ProjectAreaSectionInput {

		/// <summary>
		/// Item id of the project area
		/// </summary>
		public string ProjectAreaItemId;
		/// <summary>
		/// Identifies the repository that holds the project area.
		/// </summary>
		public string RepositoryId;
	}

}
