/*
 * Reports an initialization failure through its message alone.
 */
using System;

namespace GenericFilter
{
	public class InitializationException : System.Exception
	{
		public InitializationException(string message)
			: base(message)
		{
		}
	}
}//end namespace
