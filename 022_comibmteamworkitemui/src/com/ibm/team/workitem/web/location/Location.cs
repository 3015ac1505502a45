/*
 * Builds an absolute web address for a repository item. The constructor reads the repository's URI
 * once and stores it with at most one trailing slash removed. WebURL later joins that stored
 * value, a slash, and the relative part each subclass supplies. WebURL yields null when the
 * repository reports no URI.
 */
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.web.location
{
	using System;
	using com.ibm.team.repository.common;

	public abstract class Location
	{
		private const string FORWARD_SLASH = "/";
		private const string BACKWARD_SLASH = "\\";

		private readonly ITeamRepository repository;
		private readonly string hostName;

		protected Location(ITeamRepository repository)
		{
			// Assigned before GetHostName runs, because that method reads it.
			this.repository = repository;
			hostName = GetHostName();
		}

		public ITeamRepository Repository
		{
			get { return repository; }
		}

		public string HostName
		{
			get { return hostName; }
		}

		public Uri WebURL
		{
			get
			{
				if (hostName != null)
				{
					if (UseResourceName)
					{
						return new Uri(hostName + FORWARD_SLASH + RelativeURI);
					}
					return new Uri(hostName + FORWARD_SLASH + RelativeURI);
				}
				return null;
			}
		}

		public abstract string RelativeURI { get; }

		protected abstract bool UseResourceName { get; }

		private string GetHostName()
		{
			string serverURI = repository.ConnectionInfo.RepositoryURI;
			if (serverURI == null)
			{
				return null;
			}
			if (serverURI.EndsWith(FORWARD_SLASH) || serverURI.EndsWith(BACKWARD_SLASH) ||
                serverURI.EndsWith(WorkItemUIResources.FORWARD_SLASH) || serverURI.EndsWith(WorkItemUIResources.BACKWARD_SLASH))
			{
				// Only one final character is cut, so a URI ending in two slashes keeps one of
				// them.
				serverURI = serverURI.Substring(0, serverURI.Length - 1);
			}
			return serverURI;
		}
	}
}
