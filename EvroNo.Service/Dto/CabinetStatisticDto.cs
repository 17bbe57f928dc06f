/*
 * Holds one calculated snapshot of a cabinet's size and document count, linked to its cabinet by
 * CabinetId.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Vallerio.EvroNo.ServiceModel")]
	public class CabinetStatisticDto
	{
		[DataMember]
		public Guid CabinetStatisticId;

		[DataMember]
		public Guid CabinetId;

		[DataMember]
		public long MaximumSize;

		[DataMember]
		public int DocumentCount;

		[DataMember]
		public long CurrentSize;

		/// <summary>
		/// Sent as set: the class does not compute it from CurrentSize and MaximumSize.
		/// </summary>
		[DataMember]
		public double PercentageFull;

		[DataMember]
		public DateTime DateCalculated;

		[DataMember]
		public long PhysicalSpaceRemaining;
	}
}
