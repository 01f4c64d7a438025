using System;

namespace MELSADEX
{
    /// <summary>
    /// Compiler Exception
    /// </summary>
    public class CompilerException : Exception
    {
        /// <summary>
        /// Constructor for the CompilerException, allows for optional message to be passed in
        /// </summary>
        /// <paramref name="message"/>Optional string
        public CompilerException(string message) : base(message) { }
    }
}

namespace MELSADEX.Command
{
    /// <summary>
    /// Key Not Found Exception, for a specific form of the expected items that may occur
    /// during a Get(register,key or ioport) command.
    /// </summary>
    public class KeyNotFoundException : CompilerException
    {
        /// <summary>
        /// Constructor for the Key Not Found Exception.
        /// </summary>
        /// <paramref name="message"/>Required string with a specific message for this exception
        public KeyNotFoundException(string message) : base(message) { }
    }

    /// <summary>
    /// This exception represents a generic error in which an argument data type does not match
    /// the expected type from the command object.
    /// </summary>
    /// Constructor just needs message, no other override constructors needed
    public class TypeMismatchException : CompilerException
    {
        /// <summary>
        /// Constructor for the Type Mismatch Exception, 
        /// to note: Doesn't need to override this every time unless some specific information is needed.
        /// </summary>
        /// <paramref name="message"/>Required string with a specific message for this exception.
        public TypeMismatchException(string message) : base(message) { }
    }
    
    /// <summary>
    /// Specific Argument Type Exception for when an argument's return type is not the expected type
    /// from the command object.
    /// </summary>
    public class InvalidArgumentTypeException : CompilerException
    {
        /// <summary>
        /// Constructor for the Invalid Argument Type Exception.
        /// </summary>
        /// <paramref name="message"/>Required string with a specific message for this exception.
        public InvalidArgumentTypeException(string message) : base(message) { }
    }

    /// <summary>
    /// A specific exception for when a file cannot be found.
    /// </summary>
    public class TableFileNotFoundException : CompilerException
    {
        /// <summary>
        /// Constructor for the Table File Not Found Exception
        /// </summary>
        /// <paramref name="message"/>Required string with a specific message for this exception.
        public TableFileNotFoundException(string message) : base(message) { }
    }
    
    /// <summary>
    /// This exception represents when the tree parser finds an unknown comparator.
    /// </summary>
    /// Constructor just needs message, no other override constructors needed
    public class InvalidComparitorException : CompilerException
    { 
        /// <summary>
        /// Constructor for the Invalid Comparitor Exception.
        /// </summary>
        /// <paramref name="message"/>Required string with a specific message for this exception
        public InvalidComparitorException(string message) : base(message) { }
    }
    
    /// <summary>
    /// Method not implemented exception for if a command forgets to implement a method that
    /// returns something other than a void return type.
    /// </summary>
    public class MethodNotImplementedException : CompilerException
    {
        /// <summary>
        /// Constructor for the Method Not Implemented Exception.
        /// </summary>
        /// <paramref name="message"/>Required string with a specific message for this exception.
        public MethodNotImplementedException(string message) : base(message) { }
    }

    /// <summary> Wrong Number of arguments exception </summary>
    public class WrongNumberOfArgumentsException : CompilerException
    {
        /// <summary>
        /// Constructor for the Wrong Number Of Arguments Exception.
        /// </summary>
        /// <paramref name="message"/>Required string with a specific message for this exception.
        public WrongNumberOfArgumentsException(string message) : base(message) { }
    }
   

    /// <summary>Invalid command class exception</summary>
    public class InvalidCommandClassException : CompilerException
    {
        /// <summary>
        /// Like the others in this file, it derives from CompilerException, so one catch covers
        /// every failure raised while building or initializing a command tree. Inside MELSADEX.Command,
        /// the name KeyNotFoundException resolves to this file's type before
        /// System.Collections.Generic's type.
        /// </summary>
        public InvalidCommandClassException(string message) : base(message) { }
    }
}
