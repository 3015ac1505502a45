namespace com.ibm.team.process.ui.richhover
{
	/// <summary>
	/// Encapsulation for both the aggregator and  plain google aggregator...
	/// </summary>
	public interface ICompactRenderingContentService
	{
		/// <summary>
		/// The second overload also passes a cookie and OAuth token values.
		/// </summary>
		string postCompactRender(string uri);
		string postCompactRender(string uri, string cookie, string oauth_token, string request_token_secret);
	}
}
