/*
 * Exception type whose single constructor takes only a message and passes it to Exception.
 */
using System;

namespace DilGui.Model
{
	public class DocCommunicatorException : Exception
	{
		public DocCommunicatorException(string message) : base(message)
		{
		}
	}
}
