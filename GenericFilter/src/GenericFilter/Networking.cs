using System;
using Mono.Options;
using SocketComm.Interfaces;
using System.IO;

namespace GenericFilter
{
    /// <summary>
    /// Represents the current state of the CommandChannel
    /// 
    /// </summary>
    internal enum WaitingState
    {
        /// <summary>
        /// NotWaiting is 0, the default value of an unset field.
        /// </summary>
        NotWaiting = 0,
        WaitingForSocketResponse,
        WaitingForCommandLineResponse
    };
}
