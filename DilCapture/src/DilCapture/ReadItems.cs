/*
 * Defines the shared state and change detection for data items, plus two ways to fill them. SDO
 * items are read over the CAN bus when the caller triggers them, and PDO items receive raw byte
 * frames that are marshalled into structs. Each item keeps value, lastValue and timestamp; a
 * successful read or push shifts value into lastValue, and DataChanged compares the two. ToString
 * renders the current value as a one-object JSON string. The packed DIL item reads a fixed node
 * and index, and it uses cycle counts both to detect change and to measure gaps.
 */
using System;
using System.Collections.Generic;
using BRIRIREX.CANBus;
using BRIRIREX.CANBus.Interfaces;
using DilCapture.Interfaces;
using System.Runtime.InteropServices;

namespace DilCapture
{
    abstract class BaseDataRetrievalItem<T> : IDataRetrieval
    {
#pragma warning disable 414
        protected T value;
        protected T lastValue;
        protected bool init = true;
        protected double timestamp;

        /// <summary>
        /// The first call always returns true and clears init. Later calls use the default equality
        /// comparer, which for a struct compares its fields.
        /// </summary>
        public virtual bool DataChanged()
        {
            var result = true;
            if (!init)
                result = !EqualityComparer<T>.Default.Equals(value, lastValue);
            else
                init = false;
            return result;
        }

        public abstract override string ToString();
    }


    abstract class ReadItem<T> : BaseDataRetrievalItem<T>, IDataReadItem
    {
        public abstract bool TriggerRead();
    }


    class ReadSdoItem<T> : ReadItem<T>
    {
        protected string _dataItemName;
        protected ushort _node;
        protected ushort _index;
        protected ushort _subindex;
        protected ICANBus _canBus;

        public ReadSdoItem( string dataItemName, ICANBus canBus, ushort node, ushort index, ushort subindex )
        {
            _dataItemName = dataItemName; _canBus=canBus; _node=node; _index=index; _subindex=subindex;
        }

        protected ReadSdoItem(ICANBus canBus, ushort node, ushort index, ushort subindex)
        {
            _canBus = canBus; _node = node; _index = index; _subindex = subindex;
        }

        /// <summary>
        /// One retry is made when ReadSDO throws CanBusException, and a second throw propagates. A
        /// non-zero status returns false and leaves value and lastValue untouched.
        /// </summary>
        public override bool TriggerRead()
        {
            var result = false;
            var tmpVal = default(T);
            var tmpTs = 0.0;
            short readStatus = 0;
            try
            {
                readStatus = _canBus.ReadSDO( _node, _index, _subindex, out tmpVal, out tmpTs );
            }
            catch (CANBus.CanBusException)
            {
                readStatus = _canBus.ReadSDO(_node, _index, _subindex, out tmpVal, out tmpTs);
            }
            if ( readStatus == 0 )
            {
                lastValue = value; value = tmpVal; timestamp = tmpTs;
                result = true;
            }
            return result;
        }

        public override string ToString()
        {
            var theString = new JsonStringBuilder();
            theString.Append("time", timestamp);
            // The item's name becomes the JSON key. Append throws if T is not a string, integer or
            // floating type.
            theString.Append( _dataItemName, value );
            
            return theString.ToString();
        }
    }


    class ReadDilDataItem : ReadSdoItem<DilPackedData>, IDataReadAtIndexItem
    {
        /// <summary>
        /// The protected base constructor takes no name because ToString is overridden here.
        /// TriggerIndexedRead can select subindexes other than the fixed 1.
        /// </summary>
        public ReadDilDataItem( ICANBus canBus ) : base(canBus, 28, 25088, 1)
        {
        }

        /// <summary>
        /// Only a new cycle_count counts as a change, whatever the other fields do.
        /// </summary>
        public override bool DataChanged()
        {
            var result = true;

            if ( !init )
                result = ( value.cycle_count != lastValue.cycle_count );
            else
                init = false;
            return result;
        }

        /// <summary>
        /// For example, a last count of 100 and a current count of 103 give 3. A last count of 0
        /// gives 0. The uint subtraction wraps when the count falls, so 5 - 10 gives 4294967291.
        /// </summary>
        public uint GetDataGap()
        {
            if ( lastValue.cycle_count == 0 )
            {
                return 0;
            }
            return value.cycle_count - lastValue.cycle_count;
        }

        public uint GetCycle()
        {
            return value.cycle_count;
        }

        public override string ToString()
        {
            var theString = new JsonStringBuilder();
            theString.Append("time", timestamp);
            theString.Append("cycle_count", value.cycle_count);
            theString.Append("tap_imbal", value.tap_imbal);
            theString.Append("coarse_imbal", value.coarse_imbal);
            theString.Append("fine_imbal", value.fine_imbal);
            theString.Append("loop_imbal", value.adc_imbal);
            theString.Append("th_res", value.th_res);

            return theString.ToString();
        }

        /// <summary>
        /// Reads at any subindex share value and lastValue, so DataChanged and GetDataGap compare
        /// consecutive reads whatever their subindexes.
        /// </summary>
        public bool TriggerIndexedRead( ushort subidx )
        {
            var result = false;
            var tmpVal = default(DilPackedData);
            var tmpTs = 0.0;
            short readStatus = 0;
            try
            {
                readStatus = _canBus.ReadSDO<DilPackedData>( _node, _index, subidx, out tmpVal, out tmpTs );
            }
            catch (CANBus.CanBusException)
            {
                readStatus = _canBus.ReadSDO<DilPackedData>(_node, _index, subidx, out tmpVal, out tmpTs);
            }
            if (readStatus == 0)
            {
                lastValue = value; value = tmpVal; timestamp = tmpTs;
                result = true;
            }
            return result;
        }

    };

    /// <summary>
    /// The sequential layout with 4-byte packing fixes how pushed bytes map onto fields.
    /// Marshal.SizeOf gives 64: 16 bytes of UInt64, 32 of UInt32, 8 of Single and 6 of Int16 make
    /// 62, which is padded to 64.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)] 
    struct FieldPDOData {
        public UInt64 pdo_count;
        public UInt64 dataFlowSignalCount;

        public UInt32 cycle_count;
        public UInt32 tap_cycle;
        public UInt32 adc_cycle;
        public UInt32 loop_cycle;
        public UInt32 adc_counts;
        public UInt32 tap_counts;

        public UInt32 time;
        public UInt32 utime;

        public Single field;
        public Single temperature;

        public UInt16 adc_update;
        public UInt16 state;
        public Int16 inStatus;
    }

    abstract class PdoReadItem<T> : BaseDataRetrievalItem<T>, IPdoDataItem
    {
        /// <summary>
        /// The frame must hold at least SizeOf(T) bytes, or Marshal.Copy throws. The bytes are
        /// copied into an unmanaged buffer, read back as T, and the buffer is freed.
        /// </summary>
        public void PushData(double ts, byte[] d)
        {
            timestamp = ts;
            int size = Marshal.SizeOf(typeof(T));
            var ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(d, 0, ptr, size);
            // Every push shifts the history, so DataChanged compares consecutive frames.
            lastValue = value;
            value = (T)Marshal.PtrToStructure(ptr, typeof(T));
            Marshal.FreeHGlobal(ptr);
        }
    }
    
    class FieldPdoReadItem : PdoReadItem<FieldPDOData>, IFullDataOut
    {
        public string ToStringFull()
        {
            var theString = new JsonStringBuilder();
            theString.Append("time", timestamp);
            theString.Append("field", value.field);
            theString.Append("field_status", value.state);

            return theString.ToString();
        }

        public override string ToString()
        {
            var theString = new JsonStringBuilder();
            theString.Append("time", timestamp);
            theString.Append("field", value.field);

            return theString.ToString();
        }

        /// <summary>
        /// Only a change in state counts; a changing field value alone reports false.
        /// </summary>
        public override bool DataChanged()
        {
            var result = true;
            if (!init)
                result = (value.state != lastValue.state);
            else
                init = false;
            return result;
        }
    }
}
