namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Container of project area estimation configuration data.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class EstimationConfigDTO : com.ibm.team.repository.dtos.Value
	{
		/// <summary>
		/// The output format for estimates.
		/// </summary>
		[DataMemberAttribute(Name="estimateOutputFormat",Order=1)]
		public string EstimateOutputFormat
		{ 
			// Both format and mode are free strings. No allowed values are enforced here.
			get;
			set;
		}

		/// <summary>
		/// Whether daily mode is used. 
		/// </summary>
		[DataMemberAttribute(Name="estimateMode",Order=2)]
		public string EstimateMode
		{ 
			get;
			set;
		}

		/// <summary>
		/// The number of hours per work day.
		/// </summary>
		[DataMemberAttribute(Name="hoursPerDay",Order=3)]
		public int HoursPerDay
		{ 
			// A missing value leaves 0. Any conversion that divides by this or by DaysPerWeek must
			// guard against zero, for example 16 hours at 8 per day giving 2 days.
			get;
			set;
		}

		/// <summary>
		/// The number of days per work week.
		/// </summary>
		[DataMemberAttribute(Name="daysPerWeek",Order=4)]
		public int DaysPerWeek
		{ 
			get;
			set;
		}
	}
}
