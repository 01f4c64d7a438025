/*
 * Float node that reads a register entry keyed by its first child's string and parses it as a
 * double; GetGlobalFloatCommand binds it to the global register. Init checks the key's type and
 * existence, so the register must be set before Init runs, as Compiler does.
 */
using System;
using System.Collections.Generic;

namespace MELSADEX.Command
{
    class GetRegisterFloatBase : CommandBase
    {
        protected MELSADEX.Interfaces.IRegister register;
        public GetRegisterFloatBase()
            : base(RetType.floatType) { }

        public override void Init()
        {
            if (args[0].ReturnType != RetType.stringType)
            {
                throw new InvalidArgumentTypeException("Get Register Command key must be string type.");
            }
            string key = args[0].EvaluateToString();
            if (!register.KeyExists(key))
            {
                throw new KeyNotFoundException("Get Register command key \"" + key + "\" does not exist.");
            }            
        }

        public override double EvaluateToFloat()
        {
            try
            {
                // Any parse failure, including an empty value, gives NaN instead of throwing.
                // Double.Parse here uses the current culture.
                return Double.Parse(register.GetValue(args[0].EvaluateToString()));
            }
            catch (System.Exception)
            { 
                return double.NaN;
            }
        }
    }

    class GetGlobalFloatCommand:GetRegisterFloatBase, MELSADEX.Interfaces.IGlobalRegisterReceiver
    {
        public MELSADEX.Interfaces.IRegister GRegister { set { register = value; } }
    }
}
