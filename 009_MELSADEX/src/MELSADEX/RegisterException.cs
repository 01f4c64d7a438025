/*
 * Defines two message-only exception types; both registers throw RegisterException when config
 * rows fail to load.
 */
using System;

namespace MELSADEX
{
    public class RegisterException : Exception
    {
        public RegisterException(string message)
            : base(message)
        {

        }
    }

    public class RegisterKeyNotFoundException : Exception
    {
        public RegisterKeyNotFoundException(string message)
            : base(message)
        {

        }
    }
}
