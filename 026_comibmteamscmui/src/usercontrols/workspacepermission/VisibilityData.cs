/*
 * Holds a workspace visibility setting as a plain string, together with a list of project areas in
 * scope and a separate project area scope string. The three static strings give scope names, but
 * nothing here checks Visibility against them.
 */
using System.Collections.Generic;

using com.ibm.team.process.common;

namespace com.ibm.team.scm.ui.usercontrols.workspacepermission {
	public class VisibilityData {
		public static string PUBLIC_SCOPE = "public";
		public static string PRIVATE_SCOPE = "private";
		public static string PROJECT_SCOPE = "project";

		private string visibility = null;
		/// <summary>
		/// The list is created once and has no setter, so callers fill or clear it in place rather
		/// than replacing it.
		/// </summary>
		private List<ProjectAreaWorkingCopy> projectAreasInScope = new List<ProjectAreaWorkingCopy>();
		private string projectAreaScope;

		public string Visibility {
			get {
				return visibility;
			}
			set {
				visibility = value;
			}
		}

		public List<ProjectAreaWorkingCopy> ProjectAreasInScope {
			get {
				return projectAreasInScope;
			}
		}

		public string ProjectAreaScope {
			get {
				return projectAreaScope;
			}
			set {
				projectAreaScope = value;
			}
		}
	}
}
