using System;
using QuantumDesign.QDInstrument;
using DilatometerOptionController.QDInstrumentEnums;
using Newtonsoft.Json;
using BRIRIREX.Logger.Interfaces;
using BRIRIREX.Stream;
using SocketComm;
using BRIRIREX.CANBus.Interfaces;

namespace DilCapture.Interfaces
{
    //Custom interface adaptation of the QDInstrument wrapper of the QD SDK/Tethys object.
    public interface IInstrument : IDisposable 
    {
        /// <summary>
        /// Each call returns an int status code. The reading and its own timestamp come back in the
        /// out parameters.
        /// </summary>
        int GetTemperatureEx(out Double temperature, out int status, out double timestamp);
        int GetFieldEx(out Double field, out int status, out double timestamp);
        int GetPressureEx(out Double pressure, out int units, out double timestamp);
        int GetChamberEx(out int status, out double timestamp);
    }

    /// <summary>
    /// Instances are forced to be able to return their internal state of those data relevant for logging.
    /// </summary>
    public interface IDataRetrieval
    {
        bool DataChanged();
        /// <summary>
        /// WriteData records this string as one log entry. Object's public ToString already
        /// satisfies the member.
        /// </summary>
        string ToString();
    }

    /// <summary>
    /// Allows the usage of a third method to access more detailed information from the implementing objects.
    /// </summary>
    public interface IFullDataOut
    {
        string ToStringFull();
    }

    public interface IPolledLogItem
    {
        void Request();
    }

    public interface IJsonLogger
    {
        void RecordData(string jsonString);
        void WriteData();
    }

    public interface IDataReadItem : IDataRetrieval
    {
        bool TriggerRead();
    }

    /// <summary>
    /// Not an IDataRetrieval, so a retriever must implement both to be read by index.
    /// </summary>
    public interface IDataReadAtIndexItem
    {
        bool TriggerIndexedRead(UInt16 index);
    }

    public interface IPdoDataItem : IDataRetrieval
    {
        void PushData(double timestamp, byte[] data);
    }
}
