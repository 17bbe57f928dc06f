/*
 * One listed choice of a metadata field, with an integer Sequence sent alongside the text.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Vallerio.EvroNo.ServiceModel")]
	public class MetadataFieldChoiceDto
	{
		[DataMember]
		public Guid MetadataFieldId;

		[DataMember]
		public Int32 Sequence;

		[DataMember]
		public String Choice;
	}
}
