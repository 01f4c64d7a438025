/*
 * Float node multiplying its first and second children's values. Init allows exactly two children,
 * so the indexes in EvaluateToFloat exist once it has passed.
 */
namespace MELSADEX.Command
{
    class MultCommand:CommandBase
    {
        public MultCommand()
            : base(RetType.floatType)
         {
         }

         public override double EvaluateToFloat()
         {
             double val1 = args[0].EvaluateToFloat();
             double val2 = args[1].EvaluateToFloat();

             double fRetVal = val1 * val2;
             return fRetVal;
         }

         public override void Init()
         {
             if (args.Count != 2)
             {
                 throw new WrongNumberOfArgumentsException("Mult command requires two arguments.");
             }
         }
    }
}
