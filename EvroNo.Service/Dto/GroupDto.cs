/*
 * Carries a group's identifier and name between service and client.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Vallerio.EvroNo.ServiceModel")]
	public class GroupDto
	{
		[DataMember]
		public Guid GroupId;
		[DataMember]
		public String GroupName;
	}
}
