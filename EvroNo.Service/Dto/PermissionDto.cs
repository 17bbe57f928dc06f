/*
 * Carries read, write and delete flags alone, with no document, user or group attached.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Vallerio.EvroNo.ServiceModel")]
	public class PermissionDto
	{
		[DataMember]
		public Boolean Read;
		[DataMember]
		public Boolean Write;
		[DataMember]
		public Boolean Delete;
	}
}
