/*
 * Decides which embedded-browser link clicks ChangeSetDisplay receives: the preference must be on,
 * both strings must be non-empty, and the link must start with the change set action fragment.
 */
using com.ibm.team.process.ui.events;
using com.ibm.team.scm.common.preferences;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;

namespace com.ibm.team.filesystem.changeset.ui {

	internal class ChangeSetKeyMatcher: WebBrowserClickEventKeyMatcher {
		const string CHANGESET_WEB_URI_KEY = "#action=com.ibm.team.scm.viewChangeSet";

		public bool Matches( string repositoryURL, string uri) {
			// The preference is tested first, so when it is off neither string is examined.
			return ScmPreferences.Instance.ShowChangeSetFromWebUILinks && 
				!string.IsNullOrEmpty(repositoryURL) && 
				!string.IsNullOrEmpty(uri) && uri.StartsWith(CHANGESET_WEB_URI_KEY);
		}
	}
}
