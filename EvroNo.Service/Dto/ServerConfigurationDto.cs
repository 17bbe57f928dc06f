/*
 * Carries a server's identity and settings: a file naming pattern, a temporary folder and flags
 * for automatic login and account creation.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Vallerio.EvroNo.ServiceModel")]
	public class ServerConfigurationDto
	{
		[DataMember]
		public Guid ServerId;

		[DataMember]
		public String ServerName;

		[DataMember]
		public String FileNamingPattern;

		[DataMember]
		public String TempFolder;

		[DataMember]
		public bool AllowAutomaticLogin;

		[DataMember]
		public bool CreateAutomaticUserAccounts;
	}
}
