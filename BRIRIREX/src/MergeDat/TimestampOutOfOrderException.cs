/*
 * Exception type for timestamps found out of order; it carries no message.
 */
using System;

namespace MergeDat
{
    public class TimestampOutOfOrderException : Exception
    {
        public TimestampOutOfOrderException() : base() { }
    }
}
