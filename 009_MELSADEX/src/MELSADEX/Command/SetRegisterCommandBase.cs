/*
 * Base for commands that write a value into a key/value register, which subclasses assign before
 * Init runs. Init checks that the first argument is a string key already present in the register;
 * Evaluate stores the second argument's value as text under that key.
 */
using MELSADEX.Interfaces;

namespace MELSADEX.Command
{
    class SetRegisterCommandBase : CommandBase
    {
        /// <summary>
        /// Construct the SetRegister command.
        /// </summary>
        public SetRegisterCommandBase()
            : base(RetType.voidType)
        {
        }
        /// <summary>
        /// Initialize the command.  Make sure that the arguments are valid.
        /// </summary>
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
        /// <summary>
        /// Evaluate the command and set the register value.
        /// </summary>
        public override void Evaluate()
        {
            // Only string and float values are written; any other return type, such as void,
            // leaves the register unchanged.
            switch (args[1].ReturnType)
            {
                case RetType.stringType:
                    register.SetValue(args[0].EvaluateToString(),args[1].EvaluateToString());
                    break;
                case RetType.floatType:
                { 
                    double val = args[1].EvaluateToFloat();
                    // A NaN result is stored as an empty string rather than as the text "NaN".
                    if (double.IsNaN(val))
                    {
                        register.SetValue(args[0].EvaluateToString(),"");
                    }
                    else
                    {
                        if (args.Count < 3)
                        {
                            register.SetValue(args[0].EvaluateToString(),val.ToString());
                        }
                        else
                        {
                            // An optional third argument is used as a numeric format string, so
                            // 3.14159 with format "F2" is stored as 3.14, using the current
                            // culture's decimal separator.
                            register.SetValue(args[0].EvaluateToString(),val.ToString(args[2].EvaluateToString()));
                        }
                        
                    }
                    break;
                }
            }   
        }
        protected IRegister register;
    }
}
