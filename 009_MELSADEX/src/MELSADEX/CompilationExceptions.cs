using System;

namespace MELSADEX
{
    /// <summary>
    /// Determines if the exception is to be Compiled.
    /// </summary>
    public class InvalidCompilationTypeException : CompilerException
    {
        /// <summary>
        /// Constructor for the Invalid Compilation Type Exception,
        /// Will be thrown when the compilation type is not set to .Net, or maybe in .Net cases, Compiled Components.
        /// </summary>
        /// <paramref name="message"/>Required string with a specific message for this exception
        public InvalidCompilationTypeException(string message) : base(message) { }
    }
    
    /// <summary>
    /// Command Tree Compilation Failure Exception is thrown when the compilation in the Expression Manager fails.
    /// </summary>
    /// Default constructor that requires an exception message.
    /// No need to override the constructor unless needed.
    public class CommandTreeCompilationFailureException : CompilerException
    {
        /// <summary>
        /// Constructor for the Command Tree Compilation Failure Exception.
        /// </summary>
        /// <paramref name="message"/>Required string with a specific message for this exception
        public CommandTreeCompilationFailureException(string message) : base(message) { }
    }
}
