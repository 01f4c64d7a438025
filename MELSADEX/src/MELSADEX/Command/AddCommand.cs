/*
 * Float node returning the sum of its two children's float results. Init rejects any child count
 * other than two, so both indexes in EvaluateToFloat exist once it has passed.
 */
namespace MELSADEX.Command
{
    class AddCommand:CommandBase
    {
        public AddCommand()
            :base(RetType.floatType)
        {
        }

        public override double EvaluateToFloat()
        {
            double val1 = args[0].EvaluateToFloat();
            double val2 = args[1].EvaluateToFloat();
            
            return (val1 + val2);
        }

        public override void Init()
        {
            if (args.Count != 2)
            {
                throw new WrongNumberOfArgumentsException("Add command requires two arguments.");
            }
        }
    }
}
