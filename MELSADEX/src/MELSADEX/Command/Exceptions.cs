/*
 * Error types raised while building and initializing the command tree. Each derives from
 * CompilerException, so one catch covers them all, and each only passes its message on. Init
 * methods throw them for a wrong child count, a wrong child type, a missing register key, an
 * unknown comparitor or a missing table file. The default evaluate methods throw
 * MethodNotImplementedException.
 */
using System.Collections.Generic;

namespace MELSADEX.Command
{
    /// <summary>
    /// Inside MELSADEX.Command this name shadows System.Collections.Generic.KeyNotFoundException and
    /// derives from CompilerException instead.
    /// </summary>
    public class KeyNotFoundException:CompilerException
    {
        public KeyNotFoundException(string message):base(message)
        {            
        }
    }

    public class TypeMismatchException : CompilerException
    {
        public TypeMismatchException(string message)
            : base(message)
        {            
        }
    }

    public class InvalidArgumentTypeException : CompilerException
    {
        public InvalidArgumentTypeException(string message)
            : base(message)
        {
        }
    }

    public class TableFileNotFoundException : CompilerException
    {
        public TableFileNotFoundException(string message)
            : base(message)
        {
        }
    }

    public class InvalidComparitorException : CompilerException
    {
        public InvalidComparitorException(string message)
            : base(message)
        {
        }
    }

    public class MethodNotImplementedException : CompilerException
    {
        public MethodNotImplementedException(string message)
            : base(message)
        {
        }
    }

    public class WrongNumberOfArgumentsException : CompilerException
    {
        public WrongNumberOfArgumentsException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown by Compiler when the name in an array's first element does not resolve to a type.
    /// </summary>
    public class InvalidCommandClassException : CompilerException
    {
        public InvalidCommandClassException(string message)
            : base(message)
        {
        }
    }
}
