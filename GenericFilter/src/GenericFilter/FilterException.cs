/*
 * Signals that a filter cannot produce a value for a window.
 */
using System;

namespace GenericFilter
{
				public class FilterException : System.Exception
				{
					public FilterException(string message)
						: base(message)
					{ }
				}
}
