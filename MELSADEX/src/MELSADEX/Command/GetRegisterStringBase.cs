/*
 * String node that returns a register entry keyed by its first child's string, without parsing it;
 * GetGlobalStringCommand binds it to the global register. The key's type and existence are checked
 * once in Init. Each evaluation evaluates the key child again and reads the current value.
 */
using System.Collections.Generic;

namespace MELSADEX.Command
{
    class GetRegisterStringBase : CommandBase
    {
        protected MELSADEX.Interfaces.IRegister register;
        public GetRegisterStringBase()
            : base(RetType.stringType) { }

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

        public override string EvaluateToString()
        {
            return register.GetValue(args[0].EvaluateToString());
        }
    }

    class GetGlobalStringCommand : GetRegisterStringBase, MELSADEX.Interfaces.IGlobalRegisterReceiver
    {
        public MELSADEX.Interfaces.IRegister GRegister { set { register = value; } }
    }
}
