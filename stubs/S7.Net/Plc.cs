// Stand-in for the S7.Net library's Plc, and a plain stand-in for the PLC itself: instead of a
// network link, one memory per IP address, shared by every Plc opened on that address in this
// process. Each area, and each data block number, is a zero-filled 65536-byte array made on first
// use; counter and timer areas are addressed by counter or timer number, two bytes each.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using S7.Net.Types;

namespace S7.Net
{
    public class Plc
    {
        private const int AreaSize = 65536;

        private static readonly ConcurrentDictionary<string, Dictionary<string, byte[]>> Memories = new ConcurrentDictionary<string, Dictionary<string, byte[]>>();

        private readonly string _ip;

        /// <summary>
        /// The memory of the PLC at _ip while open; null while closed.
        /// </summary>
        private Dictionary<string, byte[]> _memory;

        public Plc(CpuType cpu, string ip, short rack, short slot)
        {
            _ip = ip;
        }

        public void Open()
        {
            _memory = Memories.GetOrAdd(_ip, key => new Dictionary<string, byte[]>());
        }

        public void Close()
        {
            _memory = null;
        }

        public byte[] ReadBytes(DataType dataType, int db, int startByteAdr, int count)
        {
            byte[] result = new byte[count];
            Access(dataType, db, startByteAdr, (area, offset) => Array.Copy(area, offset, result, 0, count));
            return result;
        }

        public void WriteBytes(DataType dataType, int db, int startByteAdr, byte[] value)
        {
            Access(dataType, db, startByteAdr, (area, offset) => Array.Copy(value, 0, area, offset, value.Length));
        }

        public object Read(DataType dataType, int db, int startByteAdr, VarType varType, int varCount, byte bitAdr = 0)
        {
            switch (varType)
            {
                case VarType.Bit:
                    return (ReadBytes(dataType, db, startByteAdr, 1)[0] & (1 << bitAdr)) != 0;
                case VarType.StringEx:
                    return S7String.FromByteArray(ReadBytes(dataType, db, startByteAdr, varCount + 2));
                case VarType.Counter:
                    ushort[] counts = Counter.ToArray(ReadBytes(dataType, db, startByteAdr, varCount * 2));
                    return (varCount == 1) ? (object)counts[0] : counts;
                case VarType.Timer:
                    double[] times = Timer.ToArray(ReadBytes(dataType, db, startByteAdr, varCount * 2));
                    return (varCount == 1) ? (object)times[0] : times;
                default:
                    throw new NotSupportedException(varType.ToString());
            }
        }

        /// <summary>
        /// A bool value sets or clears bit bitAdr of the byte at startByteAdr.
        /// </summary>
        public void Write(DataType dataType, int db, int startByteAdr, object value, int bitAdr = -1)
        {
            bool bit = (bool)value;
            Access(dataType, db, startByteAdr, (area, offset) =>
            {
                if (bit)
                {
                    area[offset] |= (byte)(1 << bitAdr);
                }
                else
                {
                    area[offset] &= (byte)~(1 << bitAdr);
                }
            });
        }

        /// <summary>
        /// Runs action on the area's array and the byte offset of startByteAdr in it, under the
        /// memory's lock.
        /// </summary>
        private void Access(DataType dataType, int db, int startByteAdr, Action<byte[], int> action)
        {
            Dictionary<string, byte[]> memory = _memory;
            if (memory == null)
            {
                throw new InvalidOperationException("The PLC is not open.");
            }
            string key = (dataType == DataType.DataBlock) ? "DB" + db : dataType.ToString();
            int offset = (dataType == DataType.Counter || dataType == DataType.Timer) ? startByteAdr * 2 : startByteAdr;
            lock (memory)
            {
                byte[] area;
                if (!memory.TryGetValue(key, out area))
                {
                    area = new byte[AreaSize];
                    memory.Add(key, area);
                }
                action(area, offset);
            }
        }
    }
}
