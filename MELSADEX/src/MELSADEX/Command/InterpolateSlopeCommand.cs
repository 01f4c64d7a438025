/*
 * Float node returning the table slope from TableInterpolation._DYdXofX at its first child's
 * value. Its Init matches InterpolateCommand: the path comes from the second child, the file and
 * type are checked, and one table is built up front.
 */
using System;
using System.IO;

namespace MELSADEX.Command
{
    class InterpolateSlopeCommand : CommandBase
    {
        protected string fileName;
        protected TableInterpolation table;
        public InterpolateSlopeCommand()
            : base(RetType.floatType) { }

        public override void Init()
        {
            fileName = args[1].EvaluateToString();
            fileName = fileName.Replace( "\\\\", "\\" );
            fileName = fileName.Replace( "\"", "" );
            // After unescaping and removing quotes, a relative path is resolved against the
            // current directory at Init time, not at each evaluation.
            fileName = Path.GetFullPath(fileName);

            if (!File.Exists(fileName))
            {
                throw new TableFileNotFoundException("Table file \"" +fileName + "\" does not exist.");
            }

            if (args[0].ReturnType != RetType.floatType)
            {
                throw new InvalidArgumentTypeException("Interpolate Slope Command return type must be float.[");
            }

            if (args.Count == 4)
            {
                // With three children, the third is ignored and the default constructor is used.
                table = new TableInterpolation(fileName, Convert.ToInt32(args[2].EvaluateToFloat()), Convert.ToInt32(args[3].EvaluateToFloat()));
            }
            else
            {
                table = new TableInterpolation(fileName);
            }            
        }

        public override double EvaluateToFloat()
        {
            return table._DYdXofX(args[0].EvaluateToFloat());
        }

    }
}
