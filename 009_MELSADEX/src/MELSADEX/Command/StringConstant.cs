/*
 * A leaf command that holds a literal string and returns it unchanged whenever it is evaluated as
 * a string.
 */
namespace MELSADEX.Command
{
    class StringConstant : CommandBase
    {
        /// <summary>
        /// Construct the StringConstant command.
        /// </summary>
        public StringConstant(string stringLiteral) : base(RetType.stringType)
        {
            strVal = stringLiteral;
        }
        public override string EvaluateToString()
        {
            return strVal;
        }
        string strVal = "";
    }
}
