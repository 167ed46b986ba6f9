/*
 * Holds the addressing and typing of one PLC variable as parsed from its option string: memory
 * area, data-block number, byte and bit address, value type, element count and whether reads
 * return an array. S7NetPlus reads these fields to choose an accessor and to compute which bytes
 * to transfer.
 */
using System;

namespace CaoProv.SIEMENS.S7NetPlus
{
    /// <summary>
    /// 変数関連の情報を集約して作るクラス
    /// </summary>
    public class VariableData
    {
        /// <summary>
        /// 表示OPTIONのDataTypeで指定される、PLC側の型の種別
        /// </summary>
        public S7.Net.DataType DataType
        {
            get;
            set;
        }
        /// <summary>
        /// 表示OPTIONのElemで指定される、要素数
        /// </summary>
        public int Elem
        {
            get;
            set;
        }
        /// <summary>
        /// 表示OPTIONのAddressで指定されるバイト（Int部）
        /// </summary>
        public int AddressInt
        {
            get;
            set;
        }
        /// <summary>
        /// 表示OPTIONのAddressで指定されるバイト（ビット部）
        /// </summary>
        public byte AddressDec
        {
            // Bit offset 0 to 7 for Bool variables; 0 for every other value type.
            get;
            set;
        }
        /// <summary>
        /// 表示OPTIONのTypeで指定される、型の種別
        /// </summary>
        public S7ValueType ValueType
        {
            get;
            set;
        }
        /// <summary>
        /// 表示OPTIONのDBnoで指定される、データブロック番号
        /// </summary>
        public int DBNo
        {
            get;
            set;
        }
        /// <summary>
        /// 変数が配列か判別するフラグ
        /// </summary>
        public bool IsArray
        {
            get;
            set;
        }
    }
}
