/*
 * Holds one metadata value of a document, tied to a field definition by MetadataFieldId.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Vallerio.EvroNo.ServiceModel")]
	public class DocumentMetadataDto
	{
		[DataMember]
		public Guid DocumentMetadataId;
		
		[DataMember]
		public Guid DocumentId;
		
		[DataMember]
		public Guid MetadataFieldId;
		
		/// <summary>
		/// Typed value slots, and the nullable ones may be left null so only the slot matching the
		/// field's type is filled.
		/// </summary>
		[DataMember]
		public String StringValue;
		
		[DataMember]
		public Int64? IntegerValue;

		[DataMember]
		public DateTime? DateTimeValue;
		
		[DataMember]
		public Boolean? BooleanValue;
		
		[DataMember]
		public Double? FloatValue;		
	}
}
