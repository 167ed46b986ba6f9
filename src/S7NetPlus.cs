/*
 * Wraps one S7.Net Plc connection and translates between PLC memory and .NET values. Read and
 * Write take a VariableData and pick an accessor with GetAccessor: a new Counter or Timer accessor
 * for those areas, otherwise a shared instance from _valueTypeMap keyed by ValueType. They then
 * run its Get or Put under _syncRoot. Accessors reverse byte order per element between the PLC's
 * big-endian layout and typed arrays. Get collapses a one-element result to a scalar unless the
 * variable is an array. Connect opens the Plc these calls use; Dispose and the finalizer close it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using S7.Net;
using System.Text;
using System.Security.Cryptography;

namespace CaoProv.SIEMENS.S7NetPlus
{
    /// <summary>
    /// S7.Net.Plcをラップするクラス
    /// </summary>
    public class S7NetPlus : IDisposable
    {
        /// <summary>
        /// 変数の型（S7Protocol用）を変換するためのDictionary
        /// </summary>
        private static Dictionary<S7ValueType, BaseValueAccessor> _valueTypeMap = new Dictionary<S7ValueType, BaseValueAccessor>()
		{
		{ S7ValueType.Bool		, new BoolValueAccessor() },
		{ S7ValueType.Char		, new ValueAccessor<sbyte>() },
		{ S7ValueType.Byte		, new ValueAccessor<byte>() },
		{ S7ValueType.Int		, new ValueAccessor<Int16>() },
		{ S7ValueType.Word		, new ValueAccessor<UInt16>() },
		{ S7ValueType.DInt		, new ValueAccessor<Int32>() },
		{ S7ValueType.DWord		, new ValueAccessor<UInt32>() },
		{ S7ValueType.LInt		, new ValueAccessor<Int64>() },
		{ S7ValueType.LWord		, new ValueAccessor<UInt64>() },
		{ S7ValueType.Real		, new ValueAccessor<float>() },
		{ S7ValueType.LReal		, new ValueAccessor<double>() },
		{ S7ValueType.String	,new StringValueAccessor() },
		{ S7ValueType.WString	, new WStringValueAccessor() },
		{ S7ValueType.CharArray	, new CharArrayValueAccessor() },
		{ S7ValueType.WCharArray, new WCharArrayValueAccessor() },
		};

        /// <summary>
        /// 外部から入力時に値を入力するとき用その１
        /// </summary>
        private abstract class BaseValueAccessor
        {
            /// <summary>
            /// Base of every accessor: subclasses read or write raw PLC data in GetImpl and
            /// PutImpl, while Get and Put adapt between those arrays and the scalar-or-array values
            /// callers see; the instances in _valueTypeMap are shared, and none of the shown
            /// accessors keeps per-call state.
            /// </summary>
            protected abstract Array GetImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr);

            public object Get(Plc plc, VariableData variable)
            {
                Array value = GetImpl(plc, variable.DataType, variable.DBNo, variable.AddressInt, variable.Elem, variable.AddressDec);
                // Returns a scalar only when the variable is not an array and exactly one element
                // came back; e.g. a DInt with Elem 1 yields an int while Elem 4 yields an int[4],
                // and char-array accessors return one string, so they also come back as a scalar.
                if (!(variable.IsArray == true || value.Length != 1))
                {
                    return value.GetValue(0);
                }
                return value;
            }

            /// <summary>
            /// Validates the count before any PLC access: null always fails, an array must hold
            /// exactly elem items, and a scalar is allowed only when elem is 1.
            /// </summary>
            protected virtual void CheckValueLength(int elem, object value)
            {
                if (value == null)
                {
                    throw new ArgumentException();
                }

                if (value is Array)
                {
                    if (((Array)value).Length != elem)
                    {
                        throw new ArgumentException();
                    }
                }
                else
                {
                    if (elem != 1)
                    {
                        throw new ArgumentException();
                    }

                }
            }

            public abstract void PutImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr, Array value);

            public void Put(Plc plc, VariableData variable, object value)
            {
                CheckValueLength(variable.Elem, value);
                Array arrayValue = null;

                if (value is Array)
                {
                    arrayValue = (Array)value;
                }
                else
                {
                    // A scalar is wrapped in a one-element object array so every PutImpl indexes
                    // values the same way.
                    arrayValue = new object[] { value };
                }
                PutImpl(plc, variable.DataType, variable.DBNo, variable.AddressInt, variable.Elem, variable.AddressDec, arrayValue);
            }
        }

        /// <summary>
        /// 外部から入力時に値を入力するとき用その１
        /// </summary>
        private class ValueAccessor<T> : BaseValueAccessor
        {
            /// <summary>
            /// Byte width of one element from Marshal.SizeOf, e.g. 2 for Int16, 4 for float and 8
            /// for double.
            /// </summary>
            private readonly int DATA_SIZE;

            public ValueAccessor()
            {
                DATA_SIZE = Marshal.SizeOf(typeof(T));
            }

            protected override Array GetImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr)
            {
                T[] result = new T[elem];
                // All elem elements are read as one contiguous block.
                byte[] data = plc.ReadBytes(dt, db, address, (elem * DATA_SIZE));
                for (int i = 0; i < elem; ++i)
                {
                    // Each element's bytes are reversed in place to turn big-endian PLC order into
                    // host order on a little-endian host; e.g. Int16 bytes 01 02 become 02 01 and
                    // read as 258.
                    Array.Reverse(data, (i * DATA_SIZE), DATA_SIZE);
                }
                // BlockCopy reinterprets the raw bytes directly as the T array, with no
                // per-element conversion.
                Buffer.BlockCopy(data, 0, result, 0, data.Length);
                return result;
            }

            public override void PutImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr, Array value)
            {
                T[] array = new T[elem];
                for (int i = 0; i < elem; ++i)
                {
                    // Convert.ChangeType lets callers pass any convertible value, such as an int
                    // for a Real; a value outside T's range throws from the conversion.
                    array[i] = (T)Convert.ChangeType(value.GetValue(i), typeof(T));
                }
                byte[] data = new byte[elem * DATA_SIZE];
                Buffer.BlockCopy(array, 0, data, 0, data.Length);
                for (int i = 0; i < elem; ++i)
                {
                    // Mirror of the read path: host-order bytes are reversed per element to
                    // big-endian before writing.
                    Array.Reverse(data, (i * DATA_SIZE), DATA_SIZE);
                }
                plc.WriteBytes(dt, db, address, data);
            }
        }


        /// <summary>
        /// 外部から入力時に値を入力するとき用のBool型用
        /// </summary>
        private class BoolValueAccessor : BaseValueAccessor
        {
            protected override Array GetImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr)
            {
                // A single bit goes through Plc.Read with VarType.Bit and the bit offset, so no
                // byte-wide read is needed.
                if (elem == 1)
                {
                    // Bool型以外で入れるとエラーになるので
                    bool bBoolvalue = (bool)plc.Read(dt, db, address, VarType.Bit, 1, bitAddr);
                    return new bool[] { bBoolvalue };
                }
                int totalBits = elem + bitAddr;
                // Rounds the bit span up to whole bytes; e.g. elem 10 at bitAddr 3 spans 13 bits,
                // so 13/8 + 1 = 2 bytes.
                int totalBytes = totalBits / 8 + (totalBits % 8 == 0 ? 0 : 1);
                // BitArray numbers bits from the least significant bit of the first byte, so index
                // bitAddr is the first requested bit.
                BitArray bitArray = new BitArray(plc.ReadBytes(dt, db, address, totalBytes));
                bool[] result = new bool[elem];
                for (int i = 0; i < elem; ++i)
                {
                    result[i] = bitArray[i + bitAddr];
                }
                return result;
            }

            public override void PutImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr, Array value)
            {
                if (elem == 1)
                {
                    // Bool値以外にすると検証エラーになるので…
                    bool boolValue = Convert.ToBoolean(value.GetValue(0));
                    plc.Write(dt, db, address, boolValue, bitAddr);
                    return;
                }
                int totalBits = elem + bitAddr;
                int totalBytes = totalBits / 8 + (totalBits % 8 == 0 ? 0 : 1);

                // もし全部書き換えるなら、後ろ8bit単位ならReadは不要になる。
                byte[] data = new byte[totalBytes];
                // Read-modify-write keeps neighbouring bits intact; the read is skipped only when
                // the span starts at bit 0 and covers whole bytes, e.g. elem 16 at bit 0, where
                // every bit is overwritten.
                if (bitAddr != 0 || elem % 8 != 0)
                {
                    data = plc.ReadBytes(dt, db, address, totalBytes);
                }
                BitArray bitArray = new BitArray(data);
                for (int i = 0; i < elem; ++i)
                {
                    int bitIndex = bitAddr + i;
                    bitArray[bitIndex] = Convert.ToBoolean(value.GetValue(i));
                }
                // The updated bits are copied back into the same byte buffer before the whole span
                // is written.
                bitArray.CopyTo(data, 0);
                plc.WriteBytes(dt, db, address, data);
            }
        }

        /// <summary>
        /// 外部から入力時に値を入力するとき用のString型用
        /// </summary>
        private class StringValueAccessor : BaseValueAccessor
        {
            /// <summary>
            /// Upper limit for the declared maximum length held in the first byte of an S7 STRING.
            /// </summary>
            private const byte MAX_STRING_LEN = 254;

            protected override Array GetImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr)
            {
                if (elem != 1)
                {
                    throw new ArgumentException();
                }

                // 文字列最大長を取得
                byte[] b = plc.ReadBytes(dt, db, address, 1);
                // The first byte holds the declared maximum length; a value over 254 is refused
                // with ArgumentException.
                if (b[0] > MAX_STRING_LEN)
                {
                    throw new ArgumentException();
                }

                // The maximum length is passed as the count for VarType.StringEx, and the result
                // is cut at the first NUL.
                return new string[] { TrimNullString((string)plc.Read(dt, db, address, VarType.StringEx, b[0])) };
            }

            public override void PutImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr, Array value)
            {
                if (elem != 1)
                {
                    throw new ArgumentException();
                }

                // 文字列最大長を取得
                byte[] b = plc.ReadBytes(dt, db, address, 1);
                if (b[0] > MAX_STRING_LEN)
                {
                    throw new ArgumentException();
                }

                string strValue = Convert.ToString(value.GetValue(0));
                // The new text may not exceed the declared maximum; e.g. a maximum of 10 rejects
                // an 11-character value with IndexOutOfRangeException.
                if (strValue.Length > b[0])
                {
                    throw new IndexOutOfRangeException();
                }

                List<byte> strByteValue = new List<byte>();

                strByteValue.Add((byte)(strValue.Length));
                strByteValue.AddRange(Encoding.ASCII.GetBytes(strValue));

                // Writing starts one byte past the address, leaving the maximum-length byte
                // untouched and replacing the current-length byte followed by the ASCII
                // characters.
                plc.WriteBytes(dt, db, (address + 1), strByteValue.ToArray());

                return;
            }
        }


        /// <summary>
        /// 外部から入力時に値を入力するとき用のWString型用
        /// </summary>
        private class WStringValueAccessor : BaseValueAccessor
        {
            /// <summary>
            /// Upper bound accepted for the declared maximum length of a WSTRING.
            /// </summary>
            private const ushort MAX_WSTRING_LEN = 16382;

            protected override Array GetImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr)
            {
                if (elem != 1)
                {
                    throw new ArgumentException();
                }
                // 文字列最大長と現在値を取得
                byte[] strData = plc.ReadBytes(dt, db, address, 4);
                // The 4-byte header is two big-endian UInt16 values, maximum length then current
                // length; reversing the whole array swaps both their order and their byte order,
                // e.g. 00 0A 00 03 becomes 03 00 0A 00, giving current 3 and maximum 10 on a
                // little-endian host.
                Array.Reverse(strData);
                UInt16[] dataLength = new UInt16[1];
                UInt16[] strLength = new UInt16[1];
                Buffer.BlockCopy(strData, 2, dataLength, 0, 2);
                Buffer.BlockCopy(strData, 0, strLength, 0, 2);
                if (dataLength[0] > MAX_WSTRING_LEN)
                {
                    throw new ArgumentException();
                }
                // A current length above the declared maximum is refused with
                // IndexOutOfRangeException.
                if (strLength[0] > dataLength[0])
                {
                    throw new IndexOutOfRangeException();
                }
                // Characters start after the 4-byte header at two bytes each, so a current length
                // of 3 reads 6 bytes.
                byte[] strStream = plc.ReadBytes(dt, db, (address + 4), (strLength[0] * 2));
                string result = TrimNullString((Encoding.BigEndianUnicode.GetString(strStream)));
                return new string[] { result };
            }

            public override void PutImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr, Array value)
            {
                if (elem != 1)
                {
                    throw new ArgumentException();
                }
                // 文字列最大長を取得
                byte[] strData = plc.ReadBytes(dt, db, address, 2);
                // Only the maximum-length word is read, reversed to host order as on the read
                // path.
                Array.Reverse(strData);
                UInt16[] dataLength = new UInt16[1];
                Buffer.BlockCopy(strData, 0, dataLength, 0, 2);
                if (dataLength[0] > MAX_WSTRING_LEN)
                {
                    throw new ArgumentException();
                }

                string value16 = value.GetValue(0).ToString();
                if (value16.Length > dataLength[0])
                {
                    throw new IndexOutOfRangeException();
                }

                UInt16[] strInLength = { (UInt16)value16.Length };
                byte[] strLengthData = new byte[2];

                Buffer.BlockCopy(strInLength, 0, strLengthData, 0, 2);
                // The new current length is stored big-endian, e.g. 5 characters give bytes 00 05.
                Array.Reverse(strLengthData);

                List<byte> result = new List<byte>(strLengthData);
                result.AddRange(Encoding.BigEndianUnicode.GetBytes(value16));

                // Writing starts two bytes in, so the maximum-length word stays as it is and the
                // current length and UTF-16 big-endian characters follow it.
                plc.WriteBytes(dt, db, (address + 2), result.ToArray());

                return;
            }
        }

        /// <summary>
        /// 外部から入力時に値を入力するとき用のcharの配列用
        /// </summary>
        private abstract class BaseCharArrayValueAccessor : BaseValueAccessor
        {
            protected abstract Encoding GetEncoding();

            protected abstract int GetCharSize();

            /// <summary>
            /// Here Elem is a character count, not a value count, so any non-array value passes and
            /// an array must hold exactly one element.
            /// </summary>
            protected override void CheckValueLength(int elem , object value)
            {
                if (value is Array)
                {
                    if (((Array)value).Length != 1)
                    {
                        throw new ArgumentException();
                    }
                }
            }

            protected sealed override Array GetImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr)
            {
                // The byte span is the character count times the character width, e.g. Elem 10 of
                // WCharArray reads 20 bytes.
                int length = elem * GetCharSize();
                byte[] bytes = plc.ReadBytes(dt, db, address, length);
                string str = GetEncoding().GetString(bytes, 0, length);
                str = TrimNullString(str);
                return new string[] { str };
            }

            public sealed override void PutImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr, Array value)
            {
                // The buffer is zero-filled at full Elem size, so shorter text is padded with NUL
                // bytes that the read path trims; e.g. "AB" into a CharArray with Elem 5 writes 41
                // 42 00 00 00.
                byte[] values = new byte[elem * GetCharSize()];
                byte[] data = GetEncoding().GetBytes(Convert.ToString(value.GetValue(0)));
                if (values.Length < data.Length)
                {
                    // Text whose encoded bytes exceed the buffer is refused, not truncated.
                    throw new ArgumentException();
                }
                Array.Copy(data, values, data.Length);

                plc.WriteBytes(dt, db, address, values);
            }
        }

        /// <summary>
        /// 外部から入力時に値を入力するとき用のchar配列用
        /// </summary>
        private class CharArrayValueAccessor : BaseCharArrayValueAccessor
        {
            protected override int GetCharSize()
            {
                return 1;
            }

            protected override Encoding GetEncoding()
            {
                return Encoding.ASCII;
            }
        }

        /// <summary>
        /// 外部から入力時に値を入力するとき用のWchar配列用
        /// </summary>
        private class WCharArrayValueAccessor : BaseCharArrayValueAccessor
        {
            protected override int GetCharSize()
            {
                return 2;
            }

            protected override Encoding GetEncoding()
            {
                return Encoding.BigEndianUnicode;
            }

        }

        /// <summary>
        /// PLCの変数がCounterのとき用の書き込み不可クラス
        /// </summary>
        private class CounterAccessor : BaseValueAccessor
        {
            /// <summary>
            /// 書き込みの処理
            /// </summary>
            public override void PutImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr, Array value)
            {
                // Counter areas cannot be written through this accessor; any write throws
                // NotSupportedException.
                throw new NotSupportedException();
            }
            /// <summary>
            /// 取得の処理
            /// </summary>
            protected override Array GetImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr)
            {
                // Counter型以外で入れるとエラーになるので
                object value = plc.Read(dt, db, address, VarType.Counter, elem);
                // Both an array result and a single value are handled; a single value is wrapped
                // in a one-element UInt16 array so Get can unwrap it the same way.
                if ( value is Array )
                {
                    return (Array)value;
                }
                return new UInt16[] { Convert.ToUInt16(value) };
            }
        }

        /// <summary>
        /// PLCの変数がTimerのとき用の書き込み不可クラス
        /// </summary>
        private class TimerAccessor : BaseValueAccessor
        {
            /// <summary>
            /// 書き込みの処理
            /// </summary>
            public override void PutImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr, Array value)
            {
                throw new NotSupportedException();
            }
            /// <summary>
            /// 取得の処理
            /// </summary>
            protected override Array GetImpl(Plc plc, DataType dt, int db, int address, int elem, byte bitAddr)
            {
                // Timer型以外で入れるとエラーになるので
                object value = plc.Read(dt, db, address, VarType.Timer, elem);
                if ( value is Array)
                {
                    return (Array)value;
                }
                // A single timer value is wrapped as a one-element double array.
                return new double[] { Convert.ToDouble(value) };
            }
        }

        /// <summary>
        /// PLCの接続・切断指示をするPLCインスタンス
        /// </summary>
        private Plc _plc = null;
        /// <summary>
        /// 排他制御用のオブジェクト
        /// </summary>
        private object _syncRoot = new object();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public S7NetPlus()
            : base()
        {
        }

        /// <summary>
        /// ファイナライザ
        /// </summary>
        ~S7NetPlus()
        {
            // Closes any open connection when Dispose was not called.
            Disconnect();
        }

        /// <summary>
        /// 破棄の処理
        /// </summary>
        public void Dispose()
        {
            Disconnect();
            // After an explicit Dispose, the connection is already closed, so finalization is
            // suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// PLCへ接続する
        /// </summary>
        /// <param name="cpuType">PLC型定数</param>
        /// <param name="ipAddr">IPアドレス</param>
        /// <param name="rack">ラック番号</param>
        /// <param name="slot">スロット番号</param>
        public void Connect(CpuType cpuType, string ipAddr, Int16 rack, Int16 slot)
        {
            lock (_syncRoot)
            {
                // Any earlier connection is closed before the new Plc is created, so one instance
                // holds at most one open connection; the nested lock in Disconnect succeeds
                // because Monitor locks are re-entrant on the same thread.
                Disconnect();
                _plc = new Plc(cpuType, ipAddr, rack, slot);
                _plc.Open();
            }
        }

        /// <summary>
        /// PLCから切断する
        /// </summary>
        private void Disconnect()
        {
            lock (_syncRoot)
            {
                if (_plc != null)
                {
                    _plc.Close();
                    // Clearing the field makes repeated Disconnect calls do nothing.
                    _plc = null;
                }
            }
        }

        /// <summary>
        /// 文字列切り出し
        /// </summary>
        /// <param name="str">切り出し元文字列</param>
        /// <returns>切り出し結果</returns>
        private static string TrimNullString(string str)
        {
            // Cuts at the first NUL, e.g. "AB\0\0" becomes "AB"; a string without NUL is returned
            // unchanged.
            int index = str.IndexOf('\0');
            if (index >= 0)
            {
                str = str.Substring(0, index);
            }
            return str;
        }



        /// <summary>
        /// 変数値の型変換
        /// </summary>
        /// <param name="variable">変数情報</param>
        /// <returns>指定の変数値の型変換実施結果</returns>
        private static BaseValueAccessor GetAccessor(VariableData variable)
        {
            BaseValueAccessor accessor = null;
            // DataType takes precedence over ValueType: Counter and Timer areas get their own
            // accessor whatever ValueType holds.
            if (variable.DataType == DataType.Counter )
            {
                // Counter and Timer accessors are created per call; all others are shared from
                // _valueTypeMap.
                accessor = new CounterAccessor();
            }
            else if ( variable.DataType == DataType.Timer)
            {
                accessor = new TimerAccessor();
            }
            else
            {
                // _valueTypeMap has fifteen S7ValueType entries; any other ValueType is refused.
                if (!_valueTypeMap.ContainsKey(variable.ValueType))
                {
                    throw new ArgumentException("Invalid S7ValueType");
                }
                accessor = _valueTypeMap[variable.ValueType];
            }
            return accessor;
        }

        /// <summary>
        /// PLCから値を取得する
        /// </summary>
        /// <param name="variable">変数情報</param>
        public object Read(VariableData variable)
        {
            // The lock serializes PLC access with Connect and Write, so a read never runs while
            // the connection is being replaced.
            lock (_syncRoot)
            {
                return GetAccessor(variable).Get(_plc, variable);
            }
        }

        /// <summary>
        /// PLCに値を書き込む
        /// </summary>
        /// <param name="variable">変数情報</param>
        /// <param name="value">書き込む値</param>
        public void Write(VariableData variable, object value)
        {
            lock (_syncRoot)
            {
                // Put checks the value count before PutImpl runs, so a count mismatch leaves PLC
                // memory unchanged.
                GetAccessor(variable).Put(_plc, variable, value);
            }
        }
    }
}
