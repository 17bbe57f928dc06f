/*
 * Reports the state and progress of one task, with its type, initiator, outcome and item counts.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace="http://Vallerio.EvroNo.ServiceModel")]
	public class TaskDto
	{
		[DataMember]
		public Guid TaskId;
		
		[DataMember]
		public Int32 TaskType;
		
		[DataMember]
		public String TaskDescription;
		
		[DataMember]
		public Guid? InitiatorId;
		
		[DataMember]
		public Guid? ObjectId;
		
		/// <summary>
		/// DateStarted and DateFinished are nullable, so either may be sent as null.
		/// </summary>
		[DataMember]
		public DateTime? DateStarted;
		
		[DataMember]
		public DateTime? DateFinished;
		
		/// <summary>
		/// Sent as set: the class does not derive it from ItemsProcessed and TotalItems.
		/// </summary>
		[DataMember]
		public Double PercentageComplete;
		
		[DataMember]
		public Int32 Outcome;
		
		[DataMember]
		public String OutcomeDescription;

		[DataMember]
		public long TotalItems;

		[DataMember]
		public long ItemsProcessed;

		[DataMember]
		public bool IsProgressIndeterminate;
	}
}
