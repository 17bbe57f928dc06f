/*
 * Bundles a document with its metadata values and permission entries so one reply carries all
 * three.
 */
namespace EvroNo.Service.Dto
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Vallerio.EvroNo.ServiceModel")]
	public class DocumentInformationDto
	{
		[DataMember]
		public DocumentDto Document;

		/// <summary>
		/// Both lists are null unless the sender fills them, because no empty list is created here.
		/// </summary>
		[DataMember]
		public IList<DocumentMetadataDto> Metadata;

		[DataMember]
		public IList<DocumentPermissionDto> Permissions;
	}
}
