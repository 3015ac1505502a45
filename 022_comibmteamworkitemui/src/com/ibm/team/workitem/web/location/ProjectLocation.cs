/*
 * Builds the relative part of a project-area web address from a project name, an action and a
 * parameter list. The result is computed once in the constructor and cached. That same step also
 * normalizes the stored action name and fills the parameter string that the properties later
 * report.
 */
namespace com.ibm.team.workitem.web.location
{
	using com.ibm.team.repository.common;

	public class ProjectLocation : Location
	{
		private readonly string projectAreaName;
		private string actionName;
		private readonly string[] parameters;
		private string parameterString;
		private readonly string relativeURI;

		public ProjectLocation(ITeamRepository repository, string projectAreaName, string actionName, string[] parameters)
			: base(repository)
		{
			this.projectAreaName = projectAreaName;
			this.actionName = actionName;
			this.parameters = parameters;
			relativeURI = GetProjectSpecificRelativeURI();
		}

		public string ProjectAreaName
		{
			get { return projectAreaName; }
		}

		public string ActionName
		{
			get { return actionName; }
		}

		public string ParameterString
		{
			get { return parameterString ?? string.Empty; }
		}

		public override string RelativeURI
		{
			get { return relativeURI; }
		}

		protected override bool UseResourceName
		{
			get { return false; }
		}

		private string GetProjectSpecificRelativeURI()
		{
			string projectLocation = projectAreaName != null ? "web/projects/" : "web/";
			string actionLocation = actionName != null ? "#action=" : string.Empty;
			// A missing project or action turns the stored action name into an empty string, so
			// ActionName never returns null after construction.
			actionName = projectAreaName == null || actionName == null ? string.Empty : actionName;
			string locationURI = projectLocation + projectAreaName + actionLocation + actionName;
			// Example: project "P", action "A" and parameters {"x=1","y=2"} give
			// "web/projects/P#action=A&x=1&y=2"; the first pass concatenates onto a null
			// parameterString, which reads as empty.
			if (projectAreaName != string.Empty && actionName != string.Empty && parameters != null)
			{
				foreach (string parameter in parameters)
				{
					parameterString = parameterString + "&" + parameter;
				}
				locationURI = locationURI + parameterString;
			}
			return locationURI;
		}
	}
}
