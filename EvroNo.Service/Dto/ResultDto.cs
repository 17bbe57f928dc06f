/*
 * Reports whether a service call worked, with a message, and the generic subclass adds a typed
 * ReturnValue.
 */
namespace EvroNo.Service.Dto
{
	using System;
	using System.Runtime.Serialization;
	
	[DataContract(Namespace="http://Vallerio.EvroNo.ServiceModel")]
	public class ResultDto
	{
		[DataMember]
		public Boolean WasSuccessful;
		
		[DataMember]
		public String Message;
	}
	
	/// <summary>
	/// Inherits both base fields, so one object carries success, message and value.
	/// </summary>
	[DataContract(Namespace="http://Vallerio.EvroNo.ServiceModel")]
	public class ResultDto<T> : ResultDto
	{
		[DataMember]
		public T ReturnValue;
	}
}
