/*
 * Float command that divides its first child's value by its second's.
 */
namespace MELSADEX.Command
{
    internal class DivCommand : CommandBase
    {
        /// <summary> DivCommand constructor</summary>
        public DivCommand()
          : base(RetType.floatType)
        {
        }

        /// <returns> arg1 / arg2</returns>
        public override double EvaluateToFloat()
        {
            // The divisor is evaluated first. Under double arithmetic a zero divisor does not
            // throw: 1/0 is +Infinity and 0/0 is NaN.
            double arg2 = args[1].EvaluateToFloat();
            double divResult = args[0].EvaluateToFloat() / arg2;
            return divResult;
        }

        public override void Init()
        {
            if (args.Count != 2)
                throw new WrongNumberOfArgumentsException("Div command requires two arguments.");
        }
    }
}
