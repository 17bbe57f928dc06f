/*
 * Describes one stored document for transfer: its identity, owner, sizes, timestamps and its place
 * within a cabinet.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Vallerio.EvroNo.ServiceModel")]
	public class DocumentDto
	{
		[DataMember]
		public Guid DocumentId;
		
		[DataMember]
		public Guid OwnerId;
		
		[DataMember]
		public String Title;
		
		[DataMember]
		public Int64 Size;
		
		/// <summary>
		/// Size and SizeOnDisk are separate Int64 fields, so the two sizes can be sent with
		/// different values.
		/// </summary>
		[DataMember]
		public Int64 SizeOnDisk;
		
		[DataMember]
		public String ClientName;
		
		[DataMember]
		public String OriginalFileName;
		
		[DataMember]
		public DateTime DateCreated;
		
		[DataMember]
		public DateTime DateModified;
		
		[DataMember]
		public DateTime DateAccessed;
		
		[DataMember]
		public DateTime DateUploaded;

		/// <summary>
		/// CabinetId, CabinetSubPath and ServerFileName are plain values, and the class builds no
		/// path from them.
		/// </summary>
		[DataMember]
		public Guid CabinetId;
		
		[DataMember]
		public String CabinetSubPath;

		[DataMember]
		public String ServerFileName;
	}
}
