/*
 * Implements the COM-registered controller of the provider. It parses the connection option
 * string, opens a connection through an S7NetPlus wrapper, and creates the command, extension,
 * file, robot, task and variable objects. FinalConnect parses the option into a per-instance
 * connection record before it creates and connects the wrapper. FinalDisconnect disposes the
 * wrapper, and GetS7NetPlus returns the current wrapper or null. The first controller constructed
 * fills two static maps of variable names, and the other object classes read the system map
 * directly to answer their own name queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;
using CAOPROVLib;
using CaoProv.SIEMENS.S7NetPlus.ConnOptionParser;
using ORiN2.CAO.Provider.Utility;
using S7.Net;

namespace CaoProv.SIEMENS.S7NetPlus
{
    [
        ClassInterface(ClassInterfaceType.None),
        Guid("e2bcf9b0-9530-4638-948d-e3882cb55d6c"),
        ProgId("CaoProv.SIEMENS.S7NetPlus"),
        ComSourceInterfaces(typeof(_ICaoProvControllerEvents))
    ]
    [ComVisible(true)]
    [Serializable]
    public class CaoManagedProvController : CaoManagedProvControllerBase
    {
        #region ユーザ定義
        /// <summary>
        /// 接続情報構造体
        /// </summary>
        private class ST_CONNECT_DATA
        {
            /// <summary>
            /// IPアドレス
            /// </summary>
            public string IpAddress { get; set; }
            /// <summary>
            /// CPUタイプ
            /// </summary>
            public CpuType CpuType { get; set; }
            /// <summary>
            /// Rack
            /// </summary>
            public Int16 Rack { get; set; }
            /// <summary>
            /// Slot
            /// </summary>
            public Int16 Slot { get; set; }
        }
        #endregion
        /// <summary>
        /// This map is shared by every controller instance and read directly by the extension,
        /// file, robot and task classes. It stays null until the first controller is constructed,
        /// so their get_VariableNames calls need a controller to exist first. Each entry uses the
        /// same object as key and value, and keys match on parent type plus a case-insensitive
        /// name.
        /// </summary>
        static public Dictionary<SystemVariableInfo, SystemVariableInfo> systemVariableMap = null;
        /// <summary>
        /// Created empty on first construction; InitializeUserVariableMap adds nothing, so the map
        /// has no entries.
        /// </summary>
        static public Dictionary<UserVariableInfo, UserVariableInfo> userVariableMap = null;

        /// <summary>
        /// FinalConnect assigns this field and FinalDisconnect resets it to null. It is therefore
        /// null before any connect, after a disconnect, and after a connect attempt that threw.
        /// </summary>
        S7NetPlus _S7NetPlus = null;
        /// <summary>
        /// Created once per controller and overwritten field by field by ParseConnectionString on
        /// each connect; FinalConnect reads it only after parsing finishes without an exception.
        /// </summary>
        private ST_CONNECT_DATA _stConnData = new ST_CONNECT_DATA();

        public CaoManagedProvController() : base()
        {
            if (systemVariableMap == null)
            {
                systemVariableMap = new Dictionary<SystemVariableInfo, SystemVariableInfo>();
                InitializeSystemVariableMap();
            }
            if (userVariableMap == null)
            {
                userVariableMap = new Dictionary<UserVariableInfo, UserVariableInfo>();
                InitializeUserVariableMap();
            }

        }

        private void AddSystemVariable(ParentObjectType type, string name)
        {
            SystemVariableInfo info = new SystemVariableInfo(type, name);
            // Uses indexer assignment rather than Add, so a repeated name, even one in different
            // letter case, replaces the earlier entry instead of throwing.
            systemVariableMap[info] = info;
        }

        private void InitializeSystemVariableMap()
        {
            ParentObjectType type;
            type = ParentObjectType.Controller;
            // Only these two names are registered, both under the controller. The controller's
            // name query returns exactly these two, and the other object types find no entries of
            // their own.
            string[] controllerSystemVariableNames = new string[]{	// from 3.2 CAO Profider Library 230XProvControllerVariables.rtf
				"@MAKER_NAME",
				"@VERSION",
														 };
            foreach (string controllerSystemVariableName in controllerSystemVariableNames)
            {
                this.AddSystemVariable(type, controllerSystemVariableName);
            }
        }

        private void AddUserVariable(ParentObjectType type, string name)
        {
            UserVariableInfo info = new UserVariableInfo(type, name);
            userVariableMap[info] = info;
        }

        private void InitializeUserVariableMap()
        {
        }

        // Regasmで登録する時とアンインストール時のSubKeyの差分をなくすため
        #region Register / UnRegister
        [ComRegisterFunction]
        internal static void RegisterFunction(Type type) { RegasmRegisterLocalServer(type, "CaoProv.SIEMENS.S7NetPlus", "SIEMENS S7NetPlus CAO Provider"); }
        [ComUnregisterFunction]
        internal static void UnregisterFunction(Type type) { RegasmUnregisterLocalServer(type); }
        #endregion


        /// <summary>
        /// The order matters: the option string is parsed before the wrapper exists, so a bad
        /// option throws ArgumentException without any connection attempt. Any exception from
        /// parsing, construction or Connect runs FinalDisconnect, which disposes a half-made
        /// wrapper and clears the field. The bare throw then rethrows the original exception with
        /// its stack.
        /// </summary>
        protected override void FinalConnect(string bstrName, string bstrOption)
        {
            try
            {
                //オプション文字列を解析
                ParseConnectionString(bstrOption);
                //S7に接続
                _S7NetPlus = new S7NetPlus();
                _S7NetPlus.Connect(_stConnData.CpuType, _stConnData.IpAddress, _stConnData.Rack, _stConnData.Slot);
            }
            catch
            {
                FinalDisconnect();
                throw;
            }
        }

        /// <summary>
        /// Works with no connection open: the null check skips Dispose, and the field is cleared
        /// either way, so GetS7NetPlus returns null afterwards.
        /// </summary>
        protected override void FinalDisconnect()
        {
            //リソース解放
            if (_S7NetPlus != null)
            {
                _S7NetPlus.Dispose();
            }
            _S7NetPlus = null;
        }

        protected override void DisposeManagedObjects()
        {
        }

        protected override void DisposeUnmanagedObjects()
        {
        }

        public override int Attribute
        {
            get { return 0; }
        }

        protected override object FinalExecute(string command, object data)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override string Help
        {
            get { return ""; }
        }

        public override object get_CommandNames(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_ExtensionNames(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_FileNames(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_RobotNames(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_TaskNames(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_VariableNames(string bstrOption)
        {
            List<string> names = new List<string>();
            foreach (SystemVariableInfo key in systemVariableMap.Keys)
            {
                if (key.ParentObject == ParentObjectType.Controller)
                {
                    names.Add(key.Name);
                }
            }
            return names.ToArray();
        }

        /// <summary>
        /// This method and the other Create methods ignore name and option and build a new instance
        /// on every call, so no object is cached or shared between requests.
        /// </summary>
        protected override CaoManagedProvCommandBase CreateCommand(string name, string option)
        {
            return new CaoManagedProvCommand();
        }

        protected override CaoManagedProvExtensionBase CreateExtension(string name, string option)
        {
            return new CaoManagedProvExtension();
        }

        protected override CaoManagedProvFileBase CreateFile(string name, string option)
        {
            return new CaoManagedProvFile();
        }

        protected override CaoManagedProvRobotBase CreateRobot(string name, string option)
        {
            return new CaoManagedProvRobot();
        }

        protected override CaoManagedProvTaskBase CreateTask(string name, string option)
        {
            return new CaoManagedProvTask();
        }

        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }

        //接続文字列の解析
        private void ParseConnectionString(string strOption)
        {
            //オプションリストに変換
            OptionStringParser strParser = new OptionStringParser(strOption);

            //コントローラ接続オプション文字列を解析
            // Only an Ethernet parameter set is accepted; any other result of the parser becomes
            // null and is rejected.
            ParamConnEth paramConn = ConnOptParser.GetConnectOption(strParser, null) as ParamConnEth;

            if (paramConn == null)
            {
                throw new System.ArgumentException("Invalid CONN option.");
            }
            // An Ethernet parameter set is still refused unless its type is ETH or TCP. Both
            // checks throw the same message, so the text does not say which one failed.
            if (paramConn.Type != ConnType.ETH && paramConn.Type != ConnType.TCP)
            {
                throw new System.ArgumentException("Invalid CONN option.");
            }

            _stConnData.IpAddress = paramConn.DestIP.ToString();

            //必須パラメータがなければ例外
            if (!strParser.ContainsKey("CPUType"))
            {
                throw new System.ArgumentException("CPUType not exists.");
            }
            CpuType cpuType;
            // The parse ignores case, so CPUType=s71500 and CPUType=S71500 both give
            // CpuType.S71500. Enum.TryParse also accepts a numeric string and yields that
            // underlying value.
            if (!Enum.TryParse<CpuType>(strParser["CPUType"], true, out cpuType))
            {
                throw new System.ArgumentException("Invalid CPUType.");
            }
            _stConnData.CpuType = cpuType;

            short nRack;
            // Rack and Slot are optional and default to 0. When present, each must parse as a
            // 16-bit signed integer: Rack=2 gives 2, while Rack=40000 or Rack=x throws
            // ArgumentException.
            if (!strParser.ContainsKey("Rack"))
            {
                _stConnData.Rack = 0;
            }
            else
            {
                if (!Int16.TryParse(strParser["Rack"], out nRack))
                {
                    throw new System.ArgumentException("Invalid Rack.");
                }
                _stConnData.Rack = nRack;
            }

            short nSlot;
            // Follows the same rule as Rack: a missing key gives 0, and text that is not a number
            // or lies outside -32768 to 32767 is rejected.
            if (!strParser.ContainsKey("Slot"))
            {
                _stConnData.Slot = 0;
            }
            else
            {
                if (!Int16.TryParse(strParser["Slot"], out nSlot))
                {
                    throw new System.ArgumentException("Invalid Slot.");
                }
                _stConnData.Slot = nSlot;
            }
        }

        //S7NetPlusクラスを返す
        public S7NetPlus GetS7NetPlus()
        {
            // Returns whatever wrapper FinalConnect left in place. This is null before a
            // connection and after FinalDisconnect, so callers have to check for null.
            return _S7NetPlus;
        }
    }
}
