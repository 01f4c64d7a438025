/*
 * Maps a float input through a table loaded from a file, using the first argument as the x value
 * and the second as the table file name. Init checks the file and the argument type and builds the
 * TableInterpolation once; each evaluation then asks it for y at x.
 */
using System;
using System.IO;
using MELSADEX.Interfaces;

namespace MELSADEX.Command
{
    class InterpolateCommand : CommandBase
    {
        /// <summary>
        /// Construct the table command.
        /// </summary>
        public InterpolateCommand() : base(RetType.floatType)
        {
        }
        /// <summary>
        /// Initialize the command.  Make sure that the arguments are valid.
        /// </summary>
        public override void Init()
        {
            fileName = args[1].EvaluateToString();
            // Doubled backslashes are collapsed to one and all double quotes removed, so a quoted,
            // escaped path from the script can match the file on disk.
            fileName = fileName.Replace("\\\\","\\");
            fileName = fileName.Replace("\"","");
            if (!File.Exists(fileName))
            {
                throw new TableFileNotFoundException("Table file \"" + fileName + "\" does not exits.");
            }
            if (args[0].ReturnType != RetType.floatType)
            {
                throw new InvalidArgumentTypeException("Table command must have float return type.");
            }
            table = new TableInterpolation(fileName);
        }
        /// <summary>
        /// Interpolate the value.
        /// </summary>
        public override double EvaluateToFloat()
        {
            return table._YofX(args[0].EvaluateToFloat());
        }
        protected string                  fileName;
        protected TableInterpolation      table;
    }
}
