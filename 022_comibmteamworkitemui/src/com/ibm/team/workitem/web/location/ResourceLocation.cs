/*
 * Builds the relative path of a repository resource as resource/namespace/type/id, optionally
 * followed by a query string. The path is computed once when the object is constructed.
 */
namespace com.ibm.team.workitem.web.location
{
	using com.ibm.team.repository.common;

	public class ResourceLocation : Location
	{
		public const string SLASH = "/";
		public const string RESOURCE_NS = "resource";

		private readonly string itemNS;
		private readonly string itemTypeName;
		private readonly string itemIdPropertyValue;
		private readonly string query;
		private readonly string relativeURI;

		public ResourceLocation(ITeamRepository repository, string itemNS, string itemTypeName,
								string itemIdPropertyValue, string query)
			: base(repository)
		{
			this.itemNS = itemNS;
			this.itemTypeName = itemTypeName;
			this.itemIdPropertyValue = itemIdPropertyValue;
			this.query = query;
			relativeURI = GetRelativeURI();
		}

		public string ItemNS
		{
			get { return itemNS; }
		}

		public string ItemTypeName
		{
			get { return itemTypeName; }
		}

		public string ItemIdPropertyValue
		{
			get { return itemIdPropertyValue; }
		}

		public string Query
		{
			get { return query ?? string.Empty; }
		}

		public override string RelativeURI
		{
			get { return relativeURI; }
		}

		protected override bool UseResourceName
		{
			get { return true; }
		}

		private string GetRelativeURI()
		{
			// Example: namespace "itemName", type "com.ibm.team.workitem.WorkItem" and id "42"
			// give "resource/itemName/com.ibm.team.workitem.WorkItem/42"; null parts concatenate
			// as empty text.
			string resourceString = RESOURCE_NS + SLASH + ItemNS + SLASH + ItemTypeName + SLASH + ItemIdPropertyValue;
			// Query maps null to empty, so both a null and an empty query leave out the '?'.
			if (!string.IsNullOrEmpty(Query))
			{
				resourceString = resourceString + "?" + Query;
			}
			return resourceString;
		}
	}
}
