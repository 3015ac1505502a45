namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Work In Progress container class.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class ProgressInformationDTO : com.ibm.team.repository.dtos.Value
	{
		/// <summary>
		/// The hours done.
		/// </summary>
		[DataMemberAttribute(Name="workHoursDone",Order=1)]
		public long WorkHoursDone
		{ 
			// Long values avoid overflow for large totals, for example ms-scale times far beyond
			// 2^31.
			get;
			set;
		}
		
		/// <summary>
		/// The hours left.
		/// </summary>
		[DataMemberAttribute(Name="workHoursLeft",Order=2)]
		public long WorkHoursLeft
		{ 
			get;
			set;
		}

		/// <summary>
		/// The complexity units that are done.
		/// </summary>
		[DataMemberAttribute(Name="complexityUnitsDone",Order=3)]
		public long ComplexityUnitsDone
		{ 
			get;
			set;
		}
		
		/// <summary>
		/// The complexity units left.
		/// </summary>
		[DataMemberAttribute(Name="complexityUnitsLeft",Order=4)]
		public long ComplexityUnitsLeft
		{ 
			get;
			set;
		}
		
		/// <summary>
		/// The real time that is done.
		/// </summary>
		[DataMemberAttribute(Name="realTimeDone",Order=5)]
		public long RealTimeDone
		{ 
			// The unit of the real-time values is not fixed by this class. Done and left should
			// use the same unit.
			get;
			set;
		}
		

		/// <summary>
		/// The real time left.
		/// </summary>
		[DataMemberAttribute(Name="realTimeLeft",Order=6)]
		public long RealTimeLeft
		{ 
			get;
			set;
		}

		/// <summary>
		/// The number of open elements. 
		/// </summary>
		[DataMemberAttribute(Name="openCount",Order=7)]
		public int OpenCount
		{ 
			// The counts are ints and default to 0 when absent.
			get;
			set;
		}
		
		/// <summary>
		/// The number of closed elements.
		/// </summary>
		[DataMemberAttribute(Name="closeCount",Order=8)]
		public int CloseCount
		{ 
			get;
			set;
		}
		
		/// <summary>
		/// The number of estimated elements.
		/// </summary>
		[DataMemberAttribute(Name="estimatedCount",Order=9)]
		public int EstimatedCount
		{ 
			// EstimatedCount counts work estimates, while ComplexityUnitsEstimatedCount counts
			// complexity estimates. Each can be below the open plus closed total.
			get;
			set;
		}
		
		/// <summary>
		/// The number of estimated complexity elements.
		/// </summary>
		[DataMemberAttribute(Name="complexityUnitsEstimatedCount",Order=10)]
		public int ComplexityUnitsEstimatedCount
		{ 
			get;
			set;
		}
	}
}
