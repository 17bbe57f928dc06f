/*
 * Carries a cabinet's settings as a data contract, and every public field is a DataMember, so the
 * serializer sends each one.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Runtime.Serialization;
	
	[DataContract(Namespace="http://Vallerio.EvroNo.ServiceModel")]
	public class CabinetDto
	{
		[DataMember]
		public Guid CabinetId;
		
		[DataMember]
		public String CabinetName;
		
		[DataMember]
		public Boolean CanSearch;

		[DataMember]
		public Boolean CanAddDocuments;
		
		[DataMember]
		public String RootPath;
		
		[DataMember]
		public Int64 MaximumSize;
		
		[DataMember]
		public String ConditionValueA;
		
		/// <summary>
		/// The operator travels as a bare integer, so sender and receiver must agree on its codes.
		/// </summary>
		[DataMember]
		public Int32 ConditionOperator;
		
		[DataMember]
		public String ConditionValueB;
		
		[DataMember]
		public String SubPathPattern;
	}
}
