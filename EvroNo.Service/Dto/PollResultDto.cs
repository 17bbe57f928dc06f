namespace EvroNo.Service.Dto
{
	using System.Runtime.Serialization;
	using EvroNo.Common;

	/// <summary>
	/// Reply to a change poll; DataSetChanges is of the DataSets type from EvroNo.Common.
	/// </summary>
	[DataContract(Namespace = "http://Vallerio.EvroNo.ServiceModel")]
	public class PollResultDto
	{
		[DataMember]
		public DataSets DataSetChanges { get; set; }
	}
}
