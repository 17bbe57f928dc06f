/*
 * Describes one user session: its start, its last activity and flags for uploading and
 * downloading.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Vallerio.EvroNo.ServiceModel")]
	public class SessionDto
	{
		[DataMember]
		public Guid SessionId;
		[DataMember]
		public Guid UserId;
		[DataMember]
		public DateTime SessionStart;
		[DataMember]
		public DateTime LastActivity;
		[DataMember]
		public Boolean IsUploading;
		[DataMember]
		public Boolean IsDownloading;
	}
}
