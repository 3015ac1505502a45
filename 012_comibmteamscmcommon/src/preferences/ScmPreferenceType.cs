namespace com.ibm.team.scm.common.preferences {

	/// <summary>
	/// Kinds of user preferences. Members marked as no longer used are kept so the positions and
	/// values of the later members do not shift.
	/// </summary>
	public enum ScmPreferenceType {
		// no longer used
		DECORATE_BUILD_ERRORS_IN_PC,
		// no longer used
		SHOW_PENDING_PATCHES_IN_PC,
		/// <summary>
		/// Placeholder for a preference kind that is not recognised.
		/// </summary>
		UNKNOWN,
		// no longer used
		SYNC_EXTERNAL_CHANGES_AUTOMATICALLY,
		REFRESH_SANDBOX_AND_REMOTE_CHANGES_IN_PC,
		CHECK_IN_CHANGES_BEFORE_UPLOAD,
		MAX_CANGES_IN_CHANGESET,
		DECORATE_PENDING_CHANGES_WITH_BUILD_ERRORS,
		SHOW_PENDING_CHANGES_WORK_ITEMS
	}
}
