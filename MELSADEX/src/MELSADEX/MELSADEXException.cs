/*
 * Exception types for the program: MELSADEXException derives directly from System.Exception, while
 * the other two derive from CompilerException. Compiler throws InvalidCompilationTypeException for
 * JSON tokens that are neither arrays nor string or numeric values.
 */
using System;

namespace MELSADEX
{
    public class MELSADEXException: System.Exception
    {
        public MELSADEXException(string message)
            :base(message)
        {            
        }
    }
    public class InvalidCompilationTypeException:CompilerException
    {
        public InvalidCompilationTypeException(string message)
            : base(message)
        { }
    }

    public class CommandTreeCompilationFailureException : CompilerException
    {
        public CommandTreeCompilationFailureException(string message)
            : base(message)
        { }
    }

}
