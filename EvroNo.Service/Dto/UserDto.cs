/*
 * Carries a user account's login details, names and client preferences such as automatic login and
 * tray behaviour.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Runtime.Serialization;
	
	[DataContract(Namespace="http://Vallerio.EvroNo.ServiceModel")]
	public class UserDto
	{
		[DataMember]
		public Guid UserId;
		[DataMember]
		public String LoginId;
		/// <summary>
		/// The password hash is a DataMember, so it is serialized with every UserDto sent.
		/// </summary>
		[DataMember]
		public String LoginPasswordHash;
		[DataMember]
		public Boolean IsActive;
		[DataMember]
		public String FirstNames;
		[DataMember]
		public String LastName;
		/// <summary>
		/// DocumentColumns and PdfPrinter are plain strings, and the class gives them no format.
		/// </summary>
		[DataMember]
		public string DocumentColumns;
		[DataMember]
		public bool EnableAutomaticLogin;
		[DataMember]
		public bool MinimizeToSystemTray;
		[DataMember]
		public bool MinimizeOnOpen;
		[DataMember]
		public bool AnimateScreenChanges;
		[DataMember]
		public string PdfPrinter;
	}
}
