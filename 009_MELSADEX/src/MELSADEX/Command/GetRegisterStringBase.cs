using System;
using System.Collections.Generic;
using System.Linq;

namespace MELSADEX.Command
{
    /// <summary>
    /// Gets the value from the register as a string.
    /// </summary>
    /// <returns>value of the register</returns>
    internal class GetRegisterStringBase : CommandBase
    {
        // The register that this command will use. Protected so derived classes may set it.
        protected Interfaces.IRegister register;

        public GetRegisterStringBase() : base(RetType.stringType) { }
        
        public override void Init()
        {
            // Same build-time checks as the float variant.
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
        public override string EvaluateToString()
        {
            // Returns the raw text. Unlike the float variant, exceptions from the register
            // propagate.
            return register.GetValue(args[0].EvaluateToString());
        }
    }
}
