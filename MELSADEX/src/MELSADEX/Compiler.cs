/*
 * Builds a command tree from a JSON expression parsed by Newtonsoft. An array names a command
 * class in its first element and lists its children after it. Strings become StringConstant,
 * floats and integers become FloatConstant, and other tokens throw
 * InvalidCompilationTypeException. Each node receives its register before its children are
 * compiled depth first, and Init runs only after every child is added, so Init checks can evaluate
 * constant children and look up register keys.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MELSADEX
{
    static class Compiler
    {
        public static MELSADEX.Command.CommandBase Compile(object transformation, MELSADEX.Interfaces.IRegister rowReg, MELSADEX.Interfaces.IRegister globalReg)
        {
            MELSADEX.Command.CommandBase retVal = null;

            if (transformation is JArray)
            {
                JArray jArray = (JArray)transformation;
                string commandClass = (string)jArray[0];
                // The first element names the class, e.g. ["add", 1, 2] resolves to
                // MELSADEX.Command.AddCommand because ignoreCase is true.
                commandClass = "MELSADEX.Command." + commandClass + "Command";
                Type cType = null;

                try
                {
                    // The name has no assembly qualifier, so only the calling assembly and the
                    // core library are searched. Any lookup failure becomes
                    // InvalidCommandClassException.
                    cType = Type.GetType(commandClass, true, true);
                }
                catch (Exception)
                {
                    throw new MELSADEX.Command.InvalidCommandClassException("Unable to create command object: " + commandClass + ".");
                }
                if (cType != null)
                {
                    retVal = (MELSADEX.Command.CommandBase)Activator.CreateInstance(cType);
                    // A type implementing both receiver interfaces gets only the row register.
                    if (retVal is MELSADEX.Interfaces.IRowRegisterReceiver)
                    {
                        (retVal as MELSADEX.Interfaces.IRowRegisterReceiver).RRegister = rowReg;
                    }
                    else if (retVal is MELSADEX.Interfaces.IGlobalRegisterReceiver)
                    {
                        (retVal as MELSADEX.Interfaces.IGlobalRegisterReceiver).GRegister = globalReg;
                    }
                    // Nested arrays compile first: ["add", ["mult", 2, 3], 1] builds and
                    // initializes the Mult node before Add.Init runs.
                    for (int i = 1; i < jArray.Count; i++)
                    {
                        retVal.Add(Compile(jArray[i], rowReg, globalReg));
                    }
                    retVal.Init();
                }

            }
            else if (transformation is JValue)
            {
                JValue jVal = transformation as JValue;
                Type objType = jVal.GetType();
                if (jVal.Type == JTokenType.String)
                {
                    retVal = new MELSADEX.Command.StringConstant(jVal.ToObject<string>());
                }
                else if (jVal.Type == JTokenType.Float)
                {
                    retVal = new MELSADEX.Command.FloatConstant(jVal.ToObject<double>());
                }
                else if (jVal.Type == JTokenType.Integer)
                {
                    // Integer literals are widened to double, so 3 and 3.0 evaluate the same.
                    retVal = new MELSADEX.Command.FloatConstant(jVal.ToObject<int>());
                }
                else
                {
                    throw new MELSADEX.InvalidCompilationTypeException("Compilation value type must be a string or float constant.");
                }
            }
            else
            {
                throw new MELSADEX.InvalidCompilationTypeException("Compilation object must be of type Value or Array."); 
            }

            return retVal;
        }
    }
}
