using System;
using MELSADEX.Interfaces;
using MELSADEX.Command;
using Newtonsoft.Json.Linq;

namespace MELSADEX
{
    static class Compiler
    {
        /// <summary>
        /// Takes an abstract transformation representation from a JSON
        /// transformation file and converts it into a tree of executable
        /// command objects.
        /// </summary>
        /// <param name="transformation">The transformation (JArray or JValue) object to compile.</param>
        /// <param name="rowReg">The register to provide to the executable tree.</param>
        /// <param name="globalReg">The global register to provide to the executable tree.</param>
        /// <returns>The constructed CommandBase object.</returns>
        public static CommandBase Compile(object transformation, IRegister rowReg, IRegister globalReg)
        {
            CommandBase c = null;
            if (transformation is JArray)
            {
                JArray tran = (JArray)transformation;
                // The first array element names the class, so "Mult" resolves to
                // MELSADEX.Command.MultCommand.
                string Ocname = "MELSADEX.Command." +
                    (string)tran[0] +
                    "Command";
                Type oct = null;
                try
                {
                    // The lookup ignores case, so "mult" also works. Without an assembly name,
                    // only the calling assembly and mscorlib are searched.
                    oct = Type.GetType(Ocname, true, true);
                }
                catch (Exception)
                {
                    throw new InvalidCommandClassException("Unable to create command object: " + Ocname + ".");
                }
                if (oct != null)
                {
                    c = (CommandBase)Activator.CreateInstance(oct);
                    // A command receives the row register or the global register, never both. The
                    // row register wins if a class implements both interfaces.
                    if (c is IRowRegisterReceiver )
                    {
                        ((c as IRowRegisterReceiver) as IRowRegisterReceiver).RRegister = rowReg;
                    }
                    else if (c is IGlobalRegisterReceiver)
                    {
                        ((c as IGlobalRegisterReceiver) as IGlobalRegisterReceiver).GRegister = globalReg;
                    }

                    // Children are compiled before the parent's Init, so Init can check argument
                    // types and evaluate constant arguments.
                    for (int i = 1; i < tran.Count; i++)
                    {
                        c.Add(MELSADEX.Compiler.Compile(tran[i], rowReg, globalReg));
                    }
                    // Init may throw to reject the tree, which aborts the whole compilation.
                    c.Init();
                }
            }
            else if (transformation is JValue)
            {
                JValue val = transformation as JValue;
                if (val.Type == JTokenType.String )
                {
                    c = new StringConstant(val.ToObject<string>());
                }
                else if (val.Type == JTokenType.Float )
                {
                    c = new FloatConstant(val.ToObject<double>());
                }
                else if (val.Type == JTokenType.Integer )
                {
                    // JSON integers also become float constants, so every number is a double.
                    c = new FloatConstant(val.ToObject<int>());
                }
                else
                {
                    throw new InvalidCompilationTypeException("Compilation value type must be a string or float constant.");
                }
            }
            else
            {
                throw new InvalidCompilationTypeException("Compilation object must be of type Value or Array.");
            }
            
            return c;
        }
    }
}
