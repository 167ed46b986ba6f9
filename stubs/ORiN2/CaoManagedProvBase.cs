// Stand-in for the CAO engine's managed provider base library (ORiN2.ManagedCaoProvBase): the base
// classes the provider derives from, with the members it overrides, and the calls the engine makes
// on a controller (Connect, Disconnect, AddVariable), and the registration of its ProgId. The CAO
// engine itself is not rebuilt.
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace ORiN2.ManagedCaoProvBase
{
    /// <summary>
    /// Common base of every provider object.
    /// </summary>
    public abstract class CaoManagedProvBase : IDisposable
    {
        public string Name { get; protected set; }

        public CaoManagedProvBase Parent { get; protected set; }

        public void Dispose()
        {
            DisposeManagedObjects();
            DisposeUnmanagedObjects();
        }

        protected abstract void DisposeManagedObjects();

        protected abstract void DisposeUnmanagedObjects();
    }

    /// <summary>
    /// Base of the objects a parent creates: the parent hands its name, option and itself to
    /// Initialize.
    /// </summary>
    public abstract class CaoManagedProvChildBase : CaoManagedProvBase
    {
        public void Initialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            Name = bstrName;
            Parent = parent;
            FinalInitialize(bstrName, bstrOption, parent);
        }

        protected abstract void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent);
    }

    public static class ManagedCaoProvUtility
    {
        /// <summary>
        /// A decimal becomes a CurrencyWrapper, so it reaches COM as a currency; any other value
        /// comes back unchanged.
        /// </summary>
        public static object ConvertDecimalToCy(object value)
        {
            if (value is decimal)
            {
                return new CurrencyWrapper((decimal)value);
            }
            return value;
        }
    }

    /// <summary>
    /// The object the engine creates by the provider's ProgId.
    /// </summary>
    public abstract class CaoManagedProvControllerBase : CaoManagedProvBase
    {
        public void Connect(string bstrName, string bstrOption)
        {
            Name = bstrName;
            FinalConnect(bstrName, bstrOption);
        }

        public void Disconnect()
        {
            FinalDisconnect();
        }

        public CaoManagedProvVariableBase AddVariable(string bstrName, string bstrOption)
        {
            CaoManagedProvVariableBase variable = CreateVariable(bstrName, bstrOption);
            variable.Initialize(bstrName, bstrOption, this);
            return variable;
        }

        /// <summary>
        /// Registers the type as a local server: HKEY_CLASSES_ROOT\CLSID\{GUID} with the
        /// description, its ProgId and the assembly's file, and HKEY_CLASSES_ROOT\progId with the
        /// description and the CLSID.
        /// </summary>
        protected static void RegasmRegisterLocalServer(Type type, string progId, string description)
        {
            string clsid = GetClsid(type);
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid))
            {
                key.SetValue("", description);
                SetSubKeyValue(key, "ProgId", progId);
                SetSubKeyValue(key, "LocalServer32", type.Assembly.Location);
            }
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId))
            {
                key.SetValue("", description);
                SetSubKeyValue(key, "CLSID", clsid);
            }
        }

        /// <summary>
        /// Removes the keys RegasmRegisterLocalServer made, finding the ProgId under the CLSID
        /// key; what is not registered is left as it is.
        /// </summary>
        protected static void RegasmUnregisterLocalServer(Type type)
        {
            string clsidKeyName = @"CLSID\" + GetClsid(type);
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(clsidKeyName + @"\ProgId"))
            {
                string progId = (key == null) ? null : key.GetValue("") as string;
                if (!string.IsNullOrEmpty(progId))
                {
                    Registry.ClassesRoot.DeleteSubKeyTree(progId, false);
                }
            }
            Registry.ClassesRoot.DeleteSubKeyTree(clsidKeyName, false);
        }

        private static string GetClsid(Type type)
        {
            return type.GUID.ToString("B").ToUpperInvariant();
        }

        private static void SetSubKeyValue(RegistryKey key, string name, string value)
        {
            using (RegistryKey subKey = key.CreateSubKey(name))
            {
                subKey.SetValue("", value);
            }
        }

        protected abstract void FinalConnect(string bstrName, string bstrOption);

        protected abstract void FinalDisconnect();

        protected abstract object FinalExecute(string command, object data);

        public abstract int Attribute { get; }

        public abstract string Help { get; }

        public abstract object get_CommandNames(string bstrOption);

        public abstract object get_ExtensionNames(string bstrOption);

        public abstract object get_FileNames(string bstrOption);

        public abstract object get_RobotNames(string bstrOption);

        public abstract object get_TaskNames(string bstrOption);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvCommandBase CreateCommand(string name, string option);

        protected abstract CaoManagedProvExtensionBase CreateExtension(string name, string option);

        protected abstract CaoManagedProvFileBase CreateFile(string name, string option);

        protected abstract CaoManagedProvRobotBase CreateRobot(string name, string option);

        protected abstract CaoManagedProvTaskBase CreateTask(string name, string option);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvVariableBase : CaoManagedProvChildBase
    {
        public abstract int Attribute { get; }

        public abstract string Help { get; }

        public abstract int Microsecond { get; }

        public abstract object Value { get; set; }
    }

    public abstract class CaoManagedProvCommandBase : CaoManagedProvChildBase
    {
        public abstract int Attribute { get; }

        public abstract void Cancel();

        public abstract object Execute(int lOption);

        public abstract string Help { get; }

        public abstract object ID { get; set; }

        public abstract object Parameters { get; set; }

        public abstract int State { get; }

        public abstract int Timeout { get; set; }
    }

    public abstract class CaoManagedProvExtensionBase : CaoManagedProvChildBase
    {
        public abstract int Attribute { get; }

        protected abstract object FinalExecute(string bstrCommand, object vntParam);

        public abstract string Help { get; }

        public abstract object ID { get; set; }

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvFileBase : CaoManagedProvChildBase
    {
        public abstract int Attribute { get; }

        public abstract void Copy(string bstrName, string bstrOption);

        public abstract object DateCreated { get; }

        public abstract object DateLastAccessed { get; }

        public abstract object DateLastModified { get; }

        public abstract void Delete(string bstrOption);

        protected abstract object FinalExecute(string bstrCommand, object vntParam);

        public abstract string Help { get; }

        public abstract object ID { get; set; }

        public abstract void Move(string bstrName, string bstrOption);

        public abstract string Path { get; }

        public abstract string Run(string bstrOption);

        public abstract int Size { get; }

        public abstract string Type { get; }

        public abstract object Value { get; set; }

        public abstract object get_FileNames(string bstrOption);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvFileBase CreateFile(string name, string option);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvRobotBase : CaoManagedProvChildBase
    {
        public abstract void Accelerate(int lAxis, float fAccel, float fDecel);

        public abstract int Attribute { get; }

        public abstract void Change(string bstrName);

        public abstract void Chuck(string bstrOption);

        public abstract void Drive(int lNo, float fMov, string bstrOpt);

        protected abstract object FinalExecute(string bstrCommand, object vntParam);

        public abstract void GoHome();

        public abstract void Halt(string bstrOption);

        public abstract string Help { get; }

        public abstract void Hold(string bstrOption);

        public abstract object ID { get; set; }

        public abstract void Move(int lComp, object vntPose, string bstrOpt);

        public abstract void Rotate(object vntRotSuf, float fDeg, object vntPivot, string bstrOpt);

        public abstract void Speed(int lAxis, float fSpeed);

        public abstract void Unchuck(string bstrOption);

        public abstract void Unhold(string bstrOption);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvTaskBase : CaoManagedProvChildBase
    {
        public abstract int Attribute { get; }

        public abstract void Delete(string bstrOption);

        protected abstract object FinalExecute(string bstrCommand, object vntParam);

        public abstract string FileName { get; }

        public abstract string Help { get; }

        public abstract object ID { get; set; }

        public abstract void Start(int lMode, string bstrOption);

        public abstract void Stop(int lMode, string bstrOption);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvMessageBase : CaoManagedProvBase
    {
        public abstract void Clear();

        public abstract void Reply(object vntData);

        public abstract object DateTime { get; }

        public abstract string Description { get; }

        public abstract string Destination { get; }

        public abstract int Number { get; }

        public abstract string Source { get; }

        public abstract object Value { get; }
    }
}
