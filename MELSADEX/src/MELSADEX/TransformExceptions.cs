/*
 * Declares two exception types that only carry a message, adding nothing beyond Exception.
 */
using System;

namespace MELSADEX
{
    internal class InvalidTableHandleException : Exception
    {
        public InvalidTableHandleException(String message)
            : base(message) { }
    }

    internal class BadTableResultException : Exception
    {
        public BadTableResultException(String message)
            : base(message) { }
    }

}
