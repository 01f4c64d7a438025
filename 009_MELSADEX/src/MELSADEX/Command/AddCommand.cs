/*
 * Float command that adds the values of its two child commands.
 */
namespace MELSADEX.Command
{
    internal class AddCommand : CommandBase
    {
        public AddCommand()
          : base(RetType.floatType)
        {

        }
        public override double EvaluateToFloat()
        {
            double arg1 = args[0].EvaluateToFloat();
            double arg2 = args[1].EvaluateToFloat();
            return arg1 + arg2;
        }

        public override void Init()
        {
            // Init rejects any other count, so evaluation can index args[0] and args[1] directly.
            if (args.Count != 2)
                throw new WrongNumberOfArgumentsException("Add command requires two arguments.");
        }
    }
}
