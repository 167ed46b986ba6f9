/*
 * Holds one message record made of a number, a value, a timestamp, a description, a source and a
 * destination. All of these are fixed at construction and returned unchanged by read-only
 * properties. The shorter constructors chain to the six-argument one and fill the missing trailing
 * arguments with the current local time and empty strings. Unlike the other object classes here,
 * this class is COM-visible and has its own GUID.
 */
using CAOPROVLib;
using System;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.SIEMENS.S7NetPlus
{
    [ComVisible(true),
    Guid("dd9e0699-37ec-44f5-a5d9-73630fdc8bba"),
    ClassInterface(ClassInterfaceType.None),
    Serializable()]
    public class CaoManagedProvMessage : CaoManagedProvMessageBase
    {
        private int _number;
        private object _value;
        private DateTime _datetime;
        private string _description;
        private string _source;
        private string _destination;

        /// <summary>
        /// System.DateTime.Now is written out in full because, inside this class, the simple name
        /// DateTime in an expression binds to the DateTime property rather than the type. The
        /// timestamp is taken when the message is constructed.
        /// </summary>
        public CaoManagedProvMessage(int number, object value)
            :this(number, value, System.DateTime.Now, string.Empty, string.Empty, string.Empty )
        {
        }
        public CaoManagedProvMessage(int number, object value, DateTime datetime)
            : this(number, value, datetime, string.Empty, string.Empty, string.Empty)
        {
        }
        public CaoManagedProvMessage(int number, object value, DateTime datetime, string description)
            : this(number, value, datetime, description, string.Empty, string.Empty)
        {
        }
        public CaoManagedProvMessage(int number, object value, DateTime datetime, string description, string source)
            : this(number, value, datetime, description, source, string.Empty)
        {
        }
        /// <summary>
        /// Stores the arguments as given, with no null checks, so description, source or
        /// destination can be null if a caller passes null to this constructor directly.
        /// </summary>
        public CaoManagedProvMessage(int number, object value, DateTime datetime, string description, string source, string destination)
        {
            _number = number;
            _value = value;
            _datetime = datetime;
            _description = description;
            _source = source;
            _destination = destination;
        }

        #region IDisposable メンバ

        protected override void DisposeManagedObjects()
        {
        }

        protected override void DisposeUnmanagedObjects()
        {
        }

        #endregion

        #region ICaoProvMessage メンバ

        /// <summary>
        /// Does nothing, so every stored field keeps its constructed value after Clear.
        /// </summary>
        public override void Clear()
        {
        }

        public override void Reply(object vntData)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        #endregion

        #region ICaoProvMessage プロパティメンバ

        /// <summary>
        /// Returns the stored timestamp boxed as object.
        /// </summary>
        public override object DateTime
        {
            get { return _datetime; }
        }

        public override string Description
        {
            get { return _description; }
        }

        public override string Destination
        {
            get { return _destination; }
        }

        public override int Number
        {
            get { return _number; }
        }

        public override string Source
        {
            get { return _source; }
        }

        public override object Value
        {
            get { return _value; }
        }

        #endregion

    }
}
