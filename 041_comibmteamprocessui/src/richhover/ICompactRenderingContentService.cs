using com.ibm.team.repository.common.transport;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.process.ui.richhover
{
	/// <summary>
	/// Encapsulation for both the aggregator and  plain google aggregator...
	/// </summary>
	[RestServiceName("com.ibm.team.repository.service.compacts.ICompactRenderingContentService")]
	public interface ICompactRenderingContentService : ITeamModelledRestService
	{
		/// <summary>
		/// The second overload also passes a cookie and OAuth token values.
		/// </summary>
		string postCompactRender(string uri);
		string postCompactRender(string uri, string cookie, string oauth_token, string request_token_secret);
	}
}
