/*
 * Returns search matches as rows of untyped values, with counts of matches returned and matches
 * found in total.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	
	[DataContract(Namespace="http://Vallerio.EvroNo.ServiceModel")]
	public class SearchResultDto
	{
		[DataMember]
		public Int32 ReturnedMatches;
		[DataMember]
		public Int32 TotalMatches;
		[DataMember]
		public IList<SearchResultRowDto> Rows;
	}
	
	[DataContract(Namespace="http://Vallerio.EvroNo.ServiceModel")]
	public class SearchResultRowDto
	{
		/// <summary>
		/// object[] carries no column names or types, so the receiver must know what each position
		/// holds.
		/// </summary>
		[DataMember]
		public object[] Values;
	}
}
