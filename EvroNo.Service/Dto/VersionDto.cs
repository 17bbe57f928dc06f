/*
 * Reports the product's name, edition, version and licence details, including user and document
 * limits and a feature list.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Vallerio.EvroNo.ServiceModel")]
	public class VersionDto
	{
		[DataMember]
		public String ProductName;

		[DataMember]
		public String Edition;

		[DataMember]
		public String VersionNumber;

		[DataMember]
		public String SerialNumber;

		[DataMember]
		public String LicensedOrganization;

		[DataMember]
		public String LicensedUser;

		[DataMember]
		public Int32 MaximumConcurrentUsers;

		[DataMember]
		public Int32 MaximumDocuments;

		/// <summary>
		/// Features is an array that stays null unless the sender fills it.
		/// </summary>
		[DataMember]
		public String[] Features;
	}
}
