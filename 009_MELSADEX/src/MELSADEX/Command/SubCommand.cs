namespace MELSADEX.Command
{
    /// <summary>
    /// Subtracts its second float argument from its first.
    /// </summary>
    class SubCommand : CommandBase
    {
        /// <summary>
        /// Construct the Sub command.
        /// </summary>
        public SubCommand() : base(RetType.floatType)
        {
        }
        /// <summary>
        /// Evaluate the floating point value of the command.
        /// </summary>
        public override double EvaluateToFloat()
        {
            // Order matters here: ["Sub", 10, 3] gives 7, not -7.
            return args[0].EvaluateToFloat() - args[1].EvaluateToFloat();
        }
        /// <summary>
        /// Initialize the command.  Make sure that the arguments are valid.
        /// </summary>
        public override void Init()
        {
            // Exactly two operands are required.
            if (args.Count != 2)
                throw new WrongNumberOfArgumentsException("Sub command requires two arguments.");
        }
    }
}
