/*
 * Declares the contracts shared by commands and registers. Commands evaluate to a number, to a
 * string or to nothing, and are composed with Add. Registers map string keys to string values, and
 * setter-only receiver interfaces let a register be handed to an object.
 */
using System;
using System.Collections.Generic;

namespace MELSADEX.Command {
    public interface ICommand {
        RetType ReturnType { get; }
        void Add(ICommand cmd);
        void Init();
        void Evaluate();
        double EvaluateToFloat();
        string EvaluateToString();
        void Free();
    }
}

namespace MELSADEX.Command {
    public enum RetType { floatType, stringType, voidType };
}

namespace MELSADEX.Interfaces {
    /// <summary>
    /// Adds a separate set of in-keys, which Transformer fills from name=value comment lines inside
    /// a parameter block.
    /// </summary>
    public interface IGlobalRegister : IRegister {
        void InitRegister(Newtonsoft.Json.Linq.JArray jsonCfg);
        bool InKeyExists(string inKey);
        void SetInValue(string inKey, string value);
    }

    internal interface IGlobalRegisterReceiver {
        IRegister GRegister { set; }
    }

    public interface IRegister {
        bool KeyExists(string key);
        string GetValue(string key);
        void SetValue(string key, string value);
    }

    internal interface IRowRegisterReceiver {
        IRegister RRegister { set; }
    }
}

internal class AutoRegisters {
    internal static Dictionary<string, int> OutKeys;
}
