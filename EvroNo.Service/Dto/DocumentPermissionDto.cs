/*
 * Sends read, write and delete flags for one document together with both a UserId and a GroupId.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Vallerio.EvroNo.ServiceModel")]
	public class DocumentPermissionDto
	{
		[DataMember]
		public Guid DocumentId;

		[DataMember]
		public Guid UserId;

		/// <summary>
		/// GroupId is not nullable, so an unset value arrives as Guid.Empty.
		/// </summary>
		[DataMember]
		public Guid GroupId;

		[DataMember]
		public Boolean Read;

		[DataMember]
		public Boolean Write;

		[DataMember]
		public Boolean Delete;
	}
}
