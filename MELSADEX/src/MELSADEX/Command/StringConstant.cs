/*
 * Leaf node holding a string literal from the JSON; EvaluateToString returns it as given.
 */
namespace MELSADEX.Command
{
    class StringConstant : CommandBase
    {
        private string strVal = "";

        public StringConstant(string stringLiteral)
            : base(RetType.stringType)
        {
            strVal = stringLiteral;
        }

        public override string EvaluateToString()
        {
            return strVal;
        }

    }
}
