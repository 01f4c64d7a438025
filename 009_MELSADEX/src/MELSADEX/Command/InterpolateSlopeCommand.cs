using System;
using System.IO;

namespace MELSADEX.Command
{
    internal class InterpolateSlopeCommand : CommandBase
    {
        protected string fileName;
        protected TableInterpolation table;
        /// <summary>
        /// Constructor for Interpolate Slope Command
        /// </summary>
        public InterpolateSlopeCommand() : base(RetType.floatType) { }
        /// <summary>
        /// Initializes the command. No arguments are specified here.
        /// All initial processing and validation should be done here.
        /// </summary> 
        /// <exception cref="TableFileNotFoundException">Thrown when the table file does not exist</exception>
        public override void Init()
        {
            // args[1] is the table file name and args[0] is the x expression.
            fileName = args[1].EvaluateToString();
            // The literal "\\\\" is two backslashes. For example, C:\\tables\\a.csv becomes
            // C:\tables\a.csv.
            fileName = fileName.Replace("\\\\", "\\");//Forces \\ to be \
            fileName = fileName.Replace("\"",""); //Removes excess quotations
            // The file is checked and loaded once at Init, so a missing table fails while the tree
            // is built and not during evaluation.
            if (!File.Exists(fileName))
            {
                throw new TableFileNotFoundException("Table file \"" + fileName + "\" does not exist.");
  
            }
            if (args[0].ReturnType != RetType.floatType)
            {
                throw new InvalidArgumentTypeException("Interpolate Slope Command return type must be float.[");
            }
            table = new TableInterpolation(fileName);
        }
        /// <summary>
        /// This method is used to Evaluate the X value of Load Current Curve expected as first argument.
        /// </summary>
        /// <returns>the returned value of the interpolate function at argument one x value</returns>
        public override double EvaluateToFloat()
        {
            // x is evaluated again on each call; the table is the one loaded in Init.
            return table._DYdXofX(args[0].EvaluateToFloat());
        }
    }
}
