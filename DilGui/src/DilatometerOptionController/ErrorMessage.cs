/*
 * Immutable error record that pairs a message with a severity. Only attributed members are
 * serialized to JSON, and the severity is written as its enum name. ToString renders the severity,
 * a space, then the message.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DilatometerOptionController
{
	[JsonObjectAttribute(MemberSerialization.OptIn)]
	public class ErrorMessage : IErrorMessage
	{
		public ErrorMessage(string message, ErrorSeverity severity)
		{
			this.Message = message;
			this.Severity = severity;
		}

		[JsonProperty("Message")]
		public string Message { get; private set; }

		[JsonProperty("Severity")]
		[JsonConverter(typeof(StringEnumConverter))]
		public ErrorSeverity Severity { get; private set; }

		public override string ToString()
		{
			return Severity.ToString() + " " + Message;
		}

		public enum ErrorSeverity
		{
			Conditional,
			Fatal,
			Informational
		}
	}
}
