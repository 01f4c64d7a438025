/*
 * Void node that writes to a register: the first child gives the key, the second the value, and an
 * optional third a numeric format string. Init checks the key's type and existence;
 * SetGlobalCommand binds the node to the global register.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELSADEX.Command
{
    class SetRegisterCommandBase:CommandBase
    {
        protected MELSADEX.Interfaces.IRegister register;
        public SetRegisterCommandBase()
            :base( RetType.voidType) { }

        public override void Init()
        {
            if (args[0].ReturnType != RetType.stringType)
            { 
                throw new InvalidArgumentTypeException("Set Register Command key must be string type.");
            }
            string key = args[0].EvaluateToString();
            if (!register.KeyExists(key))
            {
                throw new KeyNotFoundException("Set Register command key \"" + key + "\" does not exist.");
            }
        }

        public override void Evaluate()
        {
            // The branch follows the value child's declared type, and a void value writes nothing.
            switch (args[1].ReturnType)
            {
                case RetType.stringType:
                    register.SetValue(args[0].EvaluateToString(), args[1].EvaluateToString());
                    break;
                case RetType.floatType:
                    double dat = args[1].EvaluateToFloat();
                    // NaN, such as the result of a failed parse in a get command, is stored as an
                    // empty string.
                    if (Double.IsNaN(dat))
                    {
                        register.SetValue(args[0].EvaluateToString(), "");
                    }
                    else
                    {
                        if (args.Count < 3)
                        {
                            // Without a format, ToString uses the current culture, so the decimal
                            // separator depends on the machine.
                            register.SetValue(args[0].EvaluateToString(), dat.ToString());
                        }
                        else
                        {
                            // The third child is a standard or custom numeric format: with "F2",
                            // 3.14159 is stored as "3.14".
                            register.SetValue(args[0].EvaluateToString(), dat.ToString(args[2].EvaluateToString()));
                        }
                    }
                    break;
            }
        }
    }

    class SetGlobalCommand : SetRegisterCommandBase, MELSADEX.Interfaces.IGlobalRegisterReceiver
    {
        public MELSADEX.Interfaces.IRegister GRegister { set { register = value; } }
    }
}
