/*
 * Leaf node holding a numeric literal; integer literals reach it already converted to double by
 * Compiler.
 */
namespace MELSADEX.Command
{
    class FloatConstant:CommandBase
    {
        private double fltVal;

        public FloatConstant(double floatLiteral)
            : base(RetType.floatType) 
        {
            fltVal = floatLiteral;
        }

        public override double EvaluateToFloat()
        {
            return fltVal;
        }

    }
}
