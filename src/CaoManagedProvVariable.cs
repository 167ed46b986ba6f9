/*
 * Implements a CAO variable object for a Siemens S7 controller provider: names starting with "@"
 * are system variables answered locally, and any other name is a user variable whose option string
 * is parsed into a VariableData that addresses PLC memory. FinalInitialize runs first. It either
 * checks a system-variable name against the controller's systemVariableMap or parses the option
 * string. The Value property then dispatches on the same "@" prefix. User-variable reads and
 * writes go through the parent controller's S7NetPlus instance with the stored VariableData, and
 * only a Controller parent is served; every other parent kind ends in NotImplementedException.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using ORiN2.CAO.Provider.Utility;
using ORiN2.ManagedCaoProvBase;
namespace CaoProv.SIEMENS.S7NetPlus
{
    /// <summary>
    /// Each instance is bound to one variable name, and the VariableData parsed at initialization
    /// is reused by every read and write for the object's lifetime.
    /// </summary>
    [Serializable, ComVisible(false)]
    public class CaoManagedProvVariable :CaoManagedProvVariableBase
    {

        /// <summary>
        /// Set in FinalInitialize; its GetS7NetPlus result carries every user-variable read and
        /// write.
        /// </summary>
        private CaoManagedProvController _parent;

        /// <summary>
        /// Filled in place by the ParseVariableOption steps, so a field a step skips keeps its
        /// earlier value; for Counter and Timer, ValueType comes from GetDataTypeInfo, not from the
        /// Type option.
        /// </summary>
        private VariableData _variableData = new VariableData();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CaoManagedProvVariable() : base()
        {
        }

        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            // The cast expects a controller parent; this reference is what GetUserVariableValue
            // and PutUserVariableValue use to reach the PLC connection.
            _parent = (CaoManagedProvController)parent;
            if (Name.StartsWith("@"))
            {
                // The lookup key pairs the parent kind from GetObjectType with the variable name.
                SystemVariableInfo info = new SystemVariableInfo(GetObjectType(), this.Name);
                if (CaoManagedProvController.systemVariableMap.ContainsKey(info))
                {
                    return;
                }
            }
            else
            {
            	// User variables have their addressing fixed here once; a malformed option throws
            	// ArgumentException out of FinalInitialize.
            	ParseVariableOption(bstrOption);
                return;
            }
            // Reached only by an "@" name that is not in systemVariableMap.
            throw new ArgumentException();
        }

        /// <summary>
        /// Nothing is released here: the PLC connection is held by the object the parent returns,
        /// not by a field of this class.
        /// </summary>
        protected override void DisposeManagedObjects()
        {}
        protected override void DisposeUnmanagedObjects()
        {}

        public override int Attribute
        {
            get { return 0; }
        }

        public override string Help
        {
            get { return ""; }
        }

        public override int Microsecond
        {
            // Reading Microsecond always throws; no timestamp is kept for values.
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object Value
        {
            get
            {
                object oRetVal = null;
                if (Name.StartsWith("@"))
                {
                    oRetVal = GetSystemVariableValue();
                }
                else
                {
                    oRetVal = GetUserVariableValue();
                }
                // Both branches pass through ConvertDecimalToCy, so it applies to system and user
                // values alike.
                return ManagedCaoProvUtility.ConvertDecimalToCy(oRetVal);
            }
            set
            {
                if (Name.StartsWith("@"))
                {
                    // Writes to "@" names reach PutSystemVariableValue, which throws for every
                    // parent kind.
                    PutSystemVariableValue(value);
                }
                else
                {
                    PutUserVariableValue(value);
                }
            }
        }

        /// <summary>
        /// Maps the runtime type of Parent to a ParentObjectType; the checks run in order and the
        /// first match wins, and a parent of any other type throws InvalidOperationException.
        /// </summary>
        private ParentObjectType GetObjectType()
        {
            if (Parent is CaoManagedProvController)
            {
                return ParentObjectType.Controller;
            }
            else if (Parent is CaoManagedProvTask)
            {
                return ParentObjectType.Task;
            }
            else if (Parent is CaoManagedProvRobot)
            {
                return ParentObjectType.Robot;
            }
            else if (Parent is CaoManagedProvExtension)
            {
                return ParentObjectType.Extension;
            }
            else if (Parent is CaoManagedProvFile)
            {
                return ParentObjectType.File;
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Unlike FinalInitialize, an unregistered system name here throws NotImplementedException
        /// rather than ArgumentException.
        /// </summary>
        private SystemVariableInfo GetSystemVariableInfo()
        {
            SystemVariableInfo info = new SystemVariableInfo(GetObjectType(), this.Name);
            if (CaoManagedProvController.systemVariableMap.ContainsKey(info) == false)
            {
                throw new NotImplementedException();
            }
            return info;
        }

        private UserVariableInfo GetUserVariableInfo()
        {
            return new UserVariableInfo(GetObjectType(), this.Name);
        }

        private object GetSystemVariableValue()
        {
            SystemVariableInfo info = GetSystemVariableInfo();
            string name = info.Name.ToUpper();
            bool isNG = false;
            object res = null;

            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    // Matching is on the upper-cased copy of the name, so case does not matter.
                    switch (name)
                    {
                        case "@MAKER_NAME":
                            res = "SIEMENS";
                            break;
                        case "@VERSION":
                            // Reports the version of the assembly containing this code as four
                            // dot-separated parts.
                            res = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                            break;
                        default:
                            // A system name registered for a Controller but not handled in this
                            // switch is refused with UnauthorizedAccessException.
                            throw new System.UnauthorizedAccessException();
                    }
                    break;
                case ParentObjectType.Extension:
                    isNG = true;
                    break;
                case ParentObjectType.File:
                    isNG = true;
                    break;
                case ParentObjectType.Robot:
                    isNG = true;
                    break;
                case ParentObjectType.Task:
                    isNG = true;
                    break;
                default:
                    isNG = true;
                    break;

            }
            // All non-Controller parent kinds end here and share one NotImplementedException.
            if (isNG)
            {
                throw new NotImplementedException();
            }

            return res;
        }

        private object GetUserVariableValue()
        {
            // The info is built only to learn the parent kind; the name plays no part in
            // addressing, which comes entirely from _variableData.
            UserVariableInfo info = GetUserVariableInfo();
            bool isNG = false;
            object res = null;

            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    // The VariableData parsed at initialization decides the area, address, byte
                    // count and conversion; see S7NetPlus.Read.
                    res = _parent.GetS7NetPlus().Read(_variableData);
                    break;
                case ParentObjectType.Extension:
                    isNG = true;
                    break;
                case ParentObjectType.File:
                    isNG = true;
                    break;
                case ParentObjectType.Robot:
                    isNG = true;
                    break;
                case ParentObjectType.Task:
                    isNG = true;
                    break;
                default:
                    isNG = true;
                    break;
            }
            if (isNG)
            {
                throw new NotImplementedException();
            }

            return res;
        }
        private void PutSystemVariableValue(object value)
        {
            // GetSystemVariableInfo validates the name first, so an unregistered name fails there
            // before the switch.
            SystemVariableInfo info = GetSystemVariableInfo();
            bool isNG = false;

            // Every case sets isNG, so no system variable is writable under any parent.
            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    isNG = true;
                    break;
                case ParentObjectType.Extension:
                    isNG = true;
                    break;
                case ParentObjectType.File:
                    isNG = true;
                    break;
                case ParentObjectType.Robot:
                    isNG = true;
                    break;
                case ParentObjectType.Task:
                    isNG = true;
                    break;
                default:
                    isNG = true;
                    break;
            }
            if (isNG)
            {
                throw new NotImplementedException();
            }
        }
        private void PutUserVariableValue(object value)
        {
            UserVariableInfo info = GetUserVariableInfo();
            bool isNG = false;

            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    // S7NetPlus.Write checks the value count against Elem and converts it per
                    // ValueType, throwing ArgumentException on a count mismatch.
                    _parent.GetS7NetPlus().Write(_variableData, value);
                    break;
                case ParentObjectType.Extension:
                    isNG = true;
                    break;
                case ParentObjectType.File:
                    isNG = true;
                    break;
                case ParentObjectType.Robot:
                    isNG = true;
                    break;
                case ParentObjectType.Task:
                    isNG = true;
                    break;
                default:
                    isNG = true;
                    break;
            }
            if (isNG)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The order is required: DBNo and Type read the DataType set by the first step, Address
        /// reads the ValueType set by Type, and Elem reads ValueType to decide IsArray.
        /// </summary>
        private void ParseVariableOption(string strOption)
        {
            OptionStringParser parser = new OptionStringParser(strOption);

            ParseVariableOptionDataType(parser);
            ParseVariableOptionDBNo(parser);
            ParseVariableOptionType(parser);
            ParseVariableOptionAddress(parser);
            ParseVariableOptionElem(parser);
        }

        private void ParseVariableOptionDataType(OptionStringParser parser)
        {
            string strDataType = parser.GetOption("DataType");
            // A missing DataType option becomes an empty string, which GetDataTypeInfo treats as
            // DataBlock.
            string strUpperedDataType = (strDataType ?? "").ToUpper();

            GetDataTypeInfo(strUpperedDataType);
        }

        private void ParseVariableOptionDBNo(OptionStringParser parser)
        {
            // Only data-block areas use a block number; every other area gets 0.
            if (_variableData.DataType != S7.Net.DataType.DataBlock)
            {
                _variableData.DBNo = 0;
                return;
            }
            if (!parser.ContainsKey("DBNo"))
            {
                // With DataType DataBlock and no DBNo key, block 1 is assumed.
                _variableData.DBNo = 1;
                return;
            }
            string strDBNo = parser.GetOption("DBNo");
            int dbno = 0;
            if (!Int32.TryParse(strDBNo, out dbno))
            {
                throw new ArgumentException("Invalid DBNo.");
            }
            _variableData.DBNo = dbno;
        }

        private void ParseVariableOptionType(OptionStringParser parser)
        {
            // Counter and Timer values always use the Word type set by GetDataTypeInfo, so any
            // Type option is ignored for them.
            if (_variableData.DataType == S7.Net.DataType.Counter || _variableData.DataType == S7.Net.DataType.Timer)
            {
                return;
            }
            string strValueType = parser.GetOption("Type");
            if (string.IsNullOrEmpty(strValueType))
            {
                throw new ArgumentException("Invalid Type.");
            }

            S7ValueType valueType;
            // The match against S7ValueType names is case-insensitive, so "dint" and "DInt" give
            // the same type.
            if (!Enum.TryParse<S7ValueType>(strValueType, true, out valueType))
            {
                throw new ArgumentException("Invalid Type.");
            }
            _variableData.ValueType = valueType;
        }

        private void ParseVariableOptionAddress(OptionStringParser parser)
        {
            string strAddress = parser.GetOption("Address");
            if (string.IsNullOrEmpty(strAddress))
            {
                throw new ArgumentException("Invalid Address.");
            }

            // Bool addresses carry a bit offset, e.g. "10.3" gives AddressInt 10 and AddressDec 3;
            // every other type takes a plain byte number such as "10".
            if (_variableData.ValueType == S7ValueType.Bool)
            {
                string[] fragmentsAddress = strAddress.Split('.');
                if (fragmentsAddress.Length != 2)
                {
                    throw new ArgumentException("Invalid Address.");
                }
                try
                {
                    _variableData.AddressInt = Int32.Parse(fragmentsAddress[0]);
                    _variableData.AddressDec = byte.Parse(fragmentsAddress[1]);
                    // Bit offsets run 0 to 7 within the byte; 8 or more is refused.
                    if (_variableData.AddressDec > 7)
                    {
                        throw new ArgumentException();
                    }
                }
                catch
                {
                    // Any parse failure, including the range check above, surfaces as this same
                    // ArgumentException message.
                    throw new ArgumentException("Invalid Address.");
                }
            }
            else
            {
                try
                {
                    // A dotted value such as "10.3" fails Int32.Parse here and is reported as an
                    // invalid address.
                    _variableData.AddressInt = Int32.Parse(strAddress);
                    _variableData.AddressDec = 0;
                }
                catch
                {
                    throw new ArgumentException("Invalid Address.");
                }
            }
        }

        private void ParseVariableOptionElem(OptionStringParser parser)
        {
            int elem = 0;

            string strElem = parser.GetOption("Elem");
            if (!String.IsNullOrEmpty(strElem))
            {
                if (!Int32.TryParse(strElem, out elem))
                {
                    throw new ArgumentException();
                }
                _variableData.Elem = elem;
            }

            // An absent, empty or "0" Elem means a single scalar value with Elem 1.
            if (elem == 0)
            {
                _variableData.Elem = 1;
                _variableData.IsArray = false;
            }
            else
            {
                _variableData.Elem = elem;
                // For CharArray and WCharArray, Elem is the character count of one string, so the
                // variable stays scalar; e.g. Type=CharArray, Elem=10 reads a 10-byte buffer as
                // one string.
                _variableData.IsArray = (_variableData.ValueType != S7ValueType.CharArray && _variableData.ValueType != S7ValueType.WCharArray);
            }
        }

        private void GetDataTypeInfo(string strDataType)
        {
            if (string.IsNullOrEmpty(strDataType))
            {
                _variableData.DataType = S7.Net.DataType.DataBlock;
                return;
            }

            S7.Net.DataType dataType;
            // Case-insensitive parse against the S7.Net DataType names.
            if (!Enum.TryParse<S7.Net.DataType>(strDataType, true, out dataType))
            {
                throw new ArgumentException("Invalid data type.");
            }
            _variableData.DataType = dataType;
            // Counter and Timer areas get ValueType Word here because ParseVariableOptionType
            // returns early for them.
            if (dataType == S7.Net.DataType.Counter || dataType == S7.Net.DataType.Timer)
            {
                _variableData.ValueType = S7ValueType.Word;
            }
        }
    }
}
