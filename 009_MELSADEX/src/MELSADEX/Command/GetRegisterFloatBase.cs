using System;
using System.Collections.Generic;
using System.Linq;

namespace MELSADEX.Command
{
    /// <summary>
    /// Gets the value from the register and parses it into a double.
    /// </summary>
    /// <returns>value of the register if it exists</returns>
    /// <returns>double.NaN if the value cannot be read or parsed. </returns>
    internal class GetRegisterFloatBase : CommandBase
    {
        // The register that this command will use. Protected so derived classes may set it.
        protected Interfaces.IRegister register;

        public GetRegisterFloatBase() : base(RetType.floatType) { }
        
        public override void Init()
        {
            // register must already be injected through the receiver setter. The key is resolved
            // once here so a missing key fails while the tree is built.
            if (args[0].ReturnType != RetType.stringType)
            {
                throw new InvalidArgumentTypeException("Get Register Command key must be string type.");
            }
            String key = args[0].EvaluateToString();
            if (!register.KeyExists(key))
            {
                throw new KeyNotFoundException("Get Register command key \"" + key + "\" does not exist.");
            }
        }
        public override double EvaluateToFloat()
        {
            try
            {
                // Any failure, such as a missing key or non-numeric text, yields NaN instead of an
                // exception. Parsing follows the current culture's number format.
                return double.Parse(register.GetValue(args[0].EvaluateToString()));
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }
    }
}
