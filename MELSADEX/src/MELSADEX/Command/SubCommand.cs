/*
 * Float node returning its first child's value minus its second's. Init rejects any child count
 * other than two.
 */
namespace MELSADEX.Command
{
    class SubCommand:CommandBase
    {
        public SubCommand()
            : base(RetType.floatType)
        { }

        public override double EvaluateToFloat()
        {
            // The left operand is evaluated first.
            double val1 = args[0].EvaluateToFloat();
            double val2 = args[1].EvaluateToFloat();

            return val1-val2;
        }

        public override void Init()
        {
            if (args.Count != 2)
            {
                throw new WrongNumberOfArgumentsException("Sub command requires two arguments.");
            }
        }
    }
}
