namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// A custom contributed page in a plan editor.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class ContributedPageDTO : PlanPageDTO
	{
		/// <summary>
		/// The plugin id of the contributed page.
		/// </summary>
		[DataMemberAttribute(Name="pluginId",Order=1)]
		public string PluginId
		{ 
			// This page is identified by plugin id and widget id together.
			get;
			set;
		}

		/// <summary>
		/// The widget ID.
		/// </summary>
		[DataMemberAttribute(Name="widgetId",Order=2)]
		public string WidgetId
		{ 
			get;
			set;
		}
	}
}
