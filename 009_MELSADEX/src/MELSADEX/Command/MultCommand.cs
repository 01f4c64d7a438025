namespace MELSADEX.Command
{
    /// <summary>
    /// Multiplies its two float arguments.
    /// </summary>
    class MultCommand : CommandBase
    {
        /// <summary>
        /// Construct the Mult command.
        /// </summary>
        public MultCommand() : base(RetType.floatType)
        {
        }
        /// <summary>
        /// Evaluate the floating point value of the command.
        /// </summary>
        public override double EvaluateToFloat()
        {
            double c = args[0].EvaluateToFloat();
            double f = args[1].EvaluateToFloat();
            // NaN in either operand makes the product NaN.
            return c * f;
        }
        /// <summary>
        /// Initialize the command.  Make sure that the arguments are valid.
        /// </summary>
        public override void Init()
        {
            // Exactly two operands are allowed, so multiplying more values needs nested Mult
            // commands.
            if (args.Count != 2)
                throw new WrongNumberOfArgumentsException("Mult command requires two arguments.");
        }
    }
}
