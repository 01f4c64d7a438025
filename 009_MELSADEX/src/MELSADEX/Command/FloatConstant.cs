namespace MELSADEX.Command
{/// <summary>
 /// Float Constant Class is to represent a literal constant used in expressions when using the get command. 
 /// </summary>
    internal class FloatConstant : CommandBase
    {
        /// <summary>
        /// Stores the Float Constant.
        /// </summary>
        private double fltVal = 0;
        /// <summary>
        /// Constructor of the Float Constant Command.
        /// </summary>
        /// <paramref name="floatLiteral">Enter valid float literal
        public FloatConstant(double floatLiteral)
          : base(RetType.floatType)
        {
            // Has no children, so Init and Free have nothing to do.
            fltVal = floatLiteral;
        }
        /// <summary>
        /// Sets returnValue to value of local variable.
        /// </summary>
        /// <returns>returns local double value.</returns>>
         
        public override double EvaluateToFloat()
        {
            return fltVal;
        }
    }
}
