/*
 * Float node dividing its first child's value by its second. The divisor is evaluated first, and
 * double division never throws, so 1/0 gives positive infinity and 0/0 gives NaN.
 */
namespace MELSADEX.Command
{    
    class DivCommand:CommandBase
    {
         public DivCommand()
            : base(RetType.floatType)
         {
         }

         public override double EvaluateToFloat()
         {
             double val2 = args[1].EvaluateToFloat();
             double val1 = args[0].EvaluateToFloat();

             double fRetVal = val1 / val2;
             return fRetVal;
         }

         public override void Init()
         {
             if (args.Count != 2)
             {
                 throw new WrongNumberOfArgumentsException("Div command requires two arguments.");
             }
         }
    }
}
