using System;
using System.Collections.Generic;

namespace MELSADEX.Command {
    /// <summary>
    /// Add attaches a child command. ReturnType says which evaluation result applies.
    /// </summary>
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
    /// <summary>
    /// floatType is 0, the default value.
    /// </summary>
    public enum RetType { floatType, stringType, voidType };
}

namespace MELSADEX.Interfaces {
    /// <summary>
    /// Transformer checks InKeyExists before SetInValue for each parameter row.
    /// </summary>
    public interface IGlobalRegister : IRegister {
        void InitRegister(Newtonsoft.Json.Linq.JArray jsonCfg);
        bool InKeyExists(string inKey);
        void SetInValue(string inKey, string value);
    }

    /// <summary>
    /// Write-only, so the register can be given but not read back through this interface.
    /// </summary>
    internal interface IGlobalRegisterReceiver {
        IRegister GRegister { set; }
    }

    public interface IRegister {
        bool KeyExists(string key);
        string GetValue(string key);
        void SetValue(string key, string value);
    }

    /// <summary>
    /// Write-only, so the register can be given but not read back through this interface.
    /// </summary>
    internal interface IRowRegisterReceiver {
        IRegister RRegister { set; }
    }
}

namespace Mono.Options {
    public delegate void OptionAction<TKey, TValue>(TKey key, TValue value);

    public enum OptionValueType {
        None,
        Optional,
        Required
    }
}

namespace BRIRIREX.CANBus.Interfaces {
    public interface IPdoTrigger {
        void PushData(double timestamp, byte[] pdoData);
    }
}

namespace BRIRIREX.FileIO.Interfaces {
    /// <summary>
    /// Transformer calls ReadFile before HasData or GetNextDataLine.
    /// </summary>
    public interface IDatFileReader {
        void ReadFile();
        bool HasData();
        string GetNextDataLine();
        string GetDataHeader();
        System.Collections.Generic.List<string> GetDataHeaderItems();
        System.Collections.Generic.List<string> GetFileHeader();
    }

    /// <summary>
    /// Transformer sets both headers before WriteData. WriteData can throw
    /// DatfileWriterWriteFailure or DataHeaderNotDefinedException.
    /// </summary>
    public interface IDatFileWriter {
        System.Collections.Generic.List<string> FileHeader { get; set; }
        string DataHeader { get; set; }
        void RecordDataLine(string dataLine);
        void WriteData();
    }
    public interface IFileReader {
        System.Collections.Generic.Queue<string> GetDataList();
    }

    public interface ITimestampedDatFileReader : IDatFileReader {
        string TimestampColumnName { get; }
        string CommentColumnName { get; }
        bool GetLastGoodReadTime(out double timestamp);
        bool GetNextDatalineTimestamp(out double timestamp);
        bool GetLastReadTimestamp(out double timestamp);
    }
}

namespace BRIRIREX.Logger.Interfaces {
    public interface IInfoLogger {
        void LogData(string data);
        void Write();
    }

    public interface ITimestampProvider {
        string GetTimeStr();
        double GetTime();
    }
}

namespace BRIRIREX.Stream.Interfaces {
    public interface IOutStream : System.IDisposable {
        void WriteLine(string outline);
    }
    public interface IOutstreamProvider {
        bool OverwriteText { get; set; }
        IOutStream ProvideStream();
    }
}

namespace SocketComm {
    public interface IListener {
        void Shutdown();
        bool GetCommand(out string command);
        void SendResponse(string response);
        void Clear();
    }

    public interface ISocketStream {
        bool Connected { get; }
        string ReadLine();
        void WriteLine(string line);
        void Write(string output);
        void Close();
        void CloseSocket();
        string RemoteEndPointStr { get; }
    }
}

namespace SocketComm.Interfaces {
    public interface INetworkListener {
        void Start();
        void Stop();
        ISocketStream AcceptConnection();
    }
}

internal class AutoRegisters {
    /// <summary>
    /// A static field that stays null until something assigns it.
    /// </summary>
    internal static Dictionary<string, int> OutKeys;
}
