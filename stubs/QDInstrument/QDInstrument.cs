// Stand-in for the instrument vendor library (namespace QuantumDesign.QDInstrument and its renamed
// twin PelroZo.QDInstrument), written from its callers in 003 and 008: only the members they call.
// It simulates one instrument (temperature, field, chamber, pressure) that every process sees: the
// state is a small text file, $QDINSTRUMENT_STATE or else QDInstrument.state in the temp folder.
// A setpoint is reached over time at the rate given (K/min, Oe/s), computed from the time of the
// last set. Times are seconds since 1899-12-30 (UTC), the clock of MELSADEX.TimestampProvider.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace QuantumDesign.QDInstrument
{
    public class QDInstrumentBase
    {
        public enum QDInstrumentType { PPMS, QDPPMS, VersaLab, DynaCool, MPMS, MPMS3_SVSM, UserDefinedDIM }
        // Unknown, Stable, Tracking and Sealed have the numbers of DilatometerOptionController.QDInstrumentEnums;
        // Charging (6 there too), that file's name for a moving magnet, is what the stand-in reports while the field ramps.
        public enum TemperatureStatus { Unknown, Stable, Tracking, Waiting, Drifting }
        public enum FieldStatus { Unknown, AtZero, ft_hold_zero, ft_hold_nz, Charging = 6 }
        public enum ChamberStatus { Unknown, Error, AtMaximumUp, Sealed, Open, IdleNotSet, Closed, AtMaximumDown, Holding, Seeking, Closing, MovingAndHolding }
        // The callers cast the GUI's numbers into these (approach 0 fast settle, 1 no overshoot;
        // field approach 0 linear, 1 no overshoot, 2 oscillate; field mode 0 persistent, 1 driven).
        public enum TemperatureApproach { Fast_Settle }
        public enum FieldApproach { }
        public enum FieldMode { }
        public enum ChamberCommand { Maximum_Up, Maximum_Down }
    }

    public static class QDInstrumentFactory
    {
        // Every type, host and port gives the one simulated instrument.
        public static QDInstrumentBase GetQDInstrument(QDInstrumentBase.QDInstrumentType type, bool remote, string host, int port)
        {
            return new LocalQDInstrumentClasses.LocalQDInstrument();
        }
    }
}

namespace QuantumDesign.QDInstrument.LocalQDInstrumentClasses
{
    public class LocalQDInstrument : QDInstrumentBase
    {
        const double MinTemp = 1.8, MaxTemp = 400, MinTempRate = 0.01, MaxTempRate = 20; // K, K/min
        const double MaxField = 90000, MinFieldRate = 1, MaxFieldRate = 200;             // Oe, Oe/s
        const double ChamberMoveTime = 5;                                                 // s
        static readonly object sync = new object();
        static readonly DateTime epoch = new DateTime(1899, 12, 30, 0, 0, 0, DateTimeKind.Utc);

        static string StatePath
        {
            get { return Environment.GetEnvironmentVariable("QDINSTRUMENT_STATE") ?? Path.Combine(Path.GetTempPath(), "QDInstrument.state"); }
        }

        static double Now()
        {
            return (DateTime.UtcNow - epoch).TotalSeconds;
        }

        // Each ramp is kept as start value, setpoint, rate and time of the set (0: never set);
        // chamberCmd -1 means no command yet.
        static Dictionary<string, double> Load()
        {
            var s = new Dictionary<string, double>
            {
                { "temp0", 300 }, { "tempSet", 300 }, { "tempRate", MaxTempRate }, { "tempMode", 0 }, { "tempTime", 0 },
                { "field0", 0 }, { "fieldSet", 0 }, { "fieldRate", MaxFieldRate }, { "fieldTime", 0 },
                { "chamberCmd", -1 }, { "chamberTime", 0 }, { "pressure", 760 }, { "pressureUnits", 0 }
            };
            if (File.Exists(StatePath))
                foreach (var line in File.ReadAllLines(StatePath).Select(l => l.Split(' ')).Where(p => p.Length == 2))
                    s[line[0]] = double.Parse(line[1], CultureInfo.InvariantCulture);
            return s;
        }

        // Written beside the state and renamed over it, so a reader never sees half a file.
        static void Save(Dictionary<string, double> s)
        {
            string tmp = StatePath + "." + System.Diagnostics.Process.GetCurrentProcess().Id;
            File.WriteAllLines(tmp, s.Select(p => p.Key + " " + p.Value.ToString("R", CultureInfo.InvariantCulture)));
            if (File.Exists(StatePath)) File.Replace(tmp, StatePath, null);
            else File.Move(tmp, StatePath);
        }

        // The value of a ramp at time now; perSecond converts the stored rate to units per second.
        static double Ramp(Dictionary<string, double> s, string name, double now, double perSecond, out bool reached)
        {
            double start = s[name + "0"], set = s[name + "Set"];
            double moved = s[name + "Rate"] * perSecond * (now - s[name + "Time"]);
            reached = moved >= Math.Abs(set - start);
            return reached ? set : start + Math.Sign(set - start) * moved;
        }

        // Starts a ramp from wherever the old one has got to.
        static int Set(string name, double perSecond, double setpoint, double rate, double mode)
        {
            lock (sync)
            {
                var s = Load();
                double now = Now();
                bool reached;
                s[name + "0"] = Ramp(s, name, now, perSecond, out reached);
                s[name + "Set"] = setpoint;
                s[name + "Rate"] = rate;
                s[name + "Time"] = now;
                s[name + "Mode"] = mode;
                Save(s);
                return 0;
            }
        }

        public int GetTemperatureEx(ref double temperature, ref TemperatureStatus status, ref double timestamp)
        {
            bool reached;
            timestamp = Now();
            temperature = Ramp(Load(), "temp", timestamp, 1 / 60.0, out reached);
            status = reached ? TemperatureStatus.Stable : TemperatureStatus.Tracking;
            return 0;
        }

        public int GetFieldEx(ref double field, ref FieldStatus status, ref double timestamp)
        {
            bool reached;
            var s = Load();
            timestamp = Now();
            field = Ramp(s, "field", timestamp, 1, out reached);
            if (!reached) status = FieldStatus.Charging;
            else if (s["fieldTime"] == 0) status = FieldStatus.AtZero;
            else status = field == 0 ? FieldStatus.ft_hold_zero : FieldStatus.ft_hold_nz;
            return 0;
        }

        public int GetPressureEx(ref double pressure, ref int units, ref double timestamp)
        {
            var s = Load();
            pressure = s["pressure"];
            units = (int)s["pressureUnits"];
            timestamp = Now();
            return 0;
        }

        // Maximum_Down closes the chamber over ChamberMoveTime; Maximum_Up opens it.
        public int GetChamberEx(ref ChamberStatus status, ref double timestamp)
        {
            var s = Load();
            timestamp = Now();
            if (s["chamberCmd"] == (int)ChamberCommand.Maximum_Up) status = ChamberStatus.AtMaximumUp;
            else if (s["chamberCmd"] != (int)ChamberCommand.Maximum_Down) status = ChamberStatus.Closed;
            else status = timestamp - s["chamberTime"] < ChamberMoveTime ? ChamberStatus.Closing : ChamberStatus.AtMaximumDown;
            return 0;
        }

        public int SetTemperature(double setpoint, double rate, TemperatureApproach approach)
        {
            if (setpoint < MinTemp || setpoint > MaxTemp || rate < MinTempRate || rate > MaxTempRate) return 1;
            return Set("temp", 1 / 60.0, setpoint, rate, (int)approach);
        }

        public int SetField(double setpoint, double rate, FieldApproach approach, FieldMode mode)
        {
            if (Math.Abs(setpoint) > MaxField || rate < MinFieldRate || rate > MaxFieldRate) return 1;
            return Set("field", 1, setpoint, rate, (int)mode);
        }

        public int SetChamber(ChamberCommand command)
        {
            lock (sync)
            {
                var s = Load();
                s["chamberCmd"] = (int)command;
                s["chamberTime"] = Now();
                Save(s);
                return 0;
            }
        }

        public int GetTempLimits(ref double minTemp, ref double maxTemp, ref double minRate, ref double maxRate)
        {
            minTemp = MinTemp;
            maxTemp = MaxTemp;
            minRate = MinTempRate;
            maxRate = MaxTempRate;
            return 0;
        }

        public int GetMagnetLimits(ref double maxField, ref double minRate, ref double maxRate)
        {
            maxField = MaxField;
            minRate = MinFieldRate;
            maxRate = MaxFieldRate;
            return 0;
        }

        public int GetTemperatureSetpoints(ref double temperature, ref double rate, ref int mode)
        {
            var s = Load();
            temperature = s["tempSet"];
            rate = s["tempRate"];
            mode = (int)s["tempMode"];
            return 0;
        }

        public int GetField(ref double field, ref FieldStatus status)
        {
            double timestamp = 0;
            return GetFieldEx(ref field, ref status, ref timestamp);
        }

        public int GetChamber(ref ChamberStatus status)
        {
            double timestamp = 0;
            return GetChamberEx(ref status, ref timestamp);
        }

        public int GetPressure(ref double pressure, ref int units)
        {
            double timestamp = 0;
            return GetPressureEx(ref pressure, ref units, ref timestamp);
        }

        // Nothing is held open: the state is in the file.
        public void Release()
        {
        }
    }
}

namespace PelroZo.QDInstrument
{
    // The renamed twin that four 003 files import. Deriving hands them the same nested enums.
    public class QDInstrumentBase : QuantumDesign.QDInstrument.QDInstrumentBase
    {
    }
}
