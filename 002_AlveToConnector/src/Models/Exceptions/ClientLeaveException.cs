/*
 * Internal exception type that adds no state of its own, offering the usual constructors that
 * forward the message and inner exception to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace AlveTo.Connector.Models.Exceptions
{
	internal class ClientLeaveException : Exception
	{
		public ClientLeaveException() { }

		public ClientLeaveException(string message) : base(message) { }

		public ClientLeaveException(string message, Exception innerException) : base(message, innerException) { }

		/// <summary>
		/// Rebuilds the exception from serialized data by passing it to the base constructor.
		/// </summary>
		protected ClientLeaveException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
