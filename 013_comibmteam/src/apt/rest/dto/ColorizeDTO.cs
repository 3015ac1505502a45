namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Colorize value container. 
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class ColorizeDTO : com.ibm.team.repository.dtos.Value
	{
		/// <summary>
		/// The label.
		/// </summary>
		[DataMemberAttribute(Name="label",Order=1)]
		public string Label
		{ 
			// A missing value leaves this null. This class does not default it.
			get;
			set;
		}
		

		/// <summary>
		/// Is this value colorized?
		/// </summary>
		[DataMemberAttribute(Name="enabled",Order=2)]
		public bool Enabled
		{ 
			// A missing "enabled" reads as false, which turns colouring off.
			get;
			set;
		}

		/// <summary>
		/// The color.
		/// </summary>
		[DataMemberAttribute(Name="color",Order=3)]
		public string Color
		{ 
			// This is a free-form string. Its format is not validated here.
			get;
			set;
		}

		/// <summary>
		/// The priority.
		/// </summary>
		[DataMemberAttribute(Name="priority",Order=4)]
		public int Priority
		{ 
			// This is an int. A missing value reads as 0, so an explicit 0 and an absent value
			// look the same.
			get;
			set;
		}

		/// <summary>
		/// The expression.
		/// </summary>
		[DataMemberAttribute(Name="expression",Order=5)]
		public string Expression
		{ 
			// The expression is passed through as text and never parsed by this class.
			get;
			set;
		}
	}
}
