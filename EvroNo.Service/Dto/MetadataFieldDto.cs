/*
 * Describes a metadata field's definition: its type, limits, default, required flag and choice
 * settings.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Vallerio.EvroNo.ServiceModel")]
	public class MetadataFieldDto
	{
		[DataMember]
		public Guid MetadataFieldId;
		[DataMember]
		public String MetadataFieldName;
		[DataMember]
		public Boolean IsActive;
		/// <summary>
		/// FieldType is a bare integer code, so both ends must agree on its values.
		/// </summary>
		[DataMember]
		public Int32 FieldType;
		[DataMember]
		public String EmptyValue;
		[DataMember]
		public Boolean RestrictToChoices;
		/// <summary>
		/// Not nullable, so an unset parent arrives as Guid.Empty rather than null.
		/// </summary>
		[DataMember]
		public Guid ParentMetadataFieldId;
		[DataMember]
		public Boolean MultipleChoice;
		[DataMember]
		public Int32 DecimalPlaces;
		/// <summary>
		/// Minimum, Maximum and DefaultValue are strings whatever FieldType is, so the receiver
		/// must parse them for the field's type.
		/// </summary>
		[DataMember]
		public String Minimum;
		[DataMember]
		public String Maximum;
		[DataMember]
		public String DefaultValue;
		[DataMember]
		public Int32 MaximumLength;
		[DataMember]
		public Boolean IsRequired;
	}
}
