/*
 * Common base for errors found while compiling and initializing the command tree.
 */
using System;

namespace MELSADEX
{
    public class CompilerException:System.Exception
    {
        public CompilerException(string message):base(message)
        {            
        }
    }
}
