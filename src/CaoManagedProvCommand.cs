/*
 * Defines the command object that the controller returns from CreateCommand. It is hidden from COM
 * and marked serializable. Its initialization and both disposal hooks do nothing, so an instance
 * can be created, initialized and disposed without error. Every member of the command interface
 * throws NotImplementedException, whether it is a getter, a setter or a method.
 */
using CAOPROVLib;
using System;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.SIEMENS.S7NetPlus
{
    [ComVisible(false),
    Serializable()]
    public class CaoManagedProvCommand : CaoManagedProvCommandBase
    {
        #region IDisposable Member

        /// <summary>
        /// Accepts the name, option and parent but ignores them and keeps no reference to the
        /// parent. Unlike the extension, file, robot and task classes, an instance therefore
        /// initializes without throwing.
        /// </summary>
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
        }

        protected override void DisposeManagedObjects()
        {
        }

        protected override void DisposeUnmanagedObjects()
        {
        }
        #endregion

        #region ICaoProvCommand メンバ

        public override int Attribute
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Cancel()
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// No command runs for any value of lOption; the call always ends in
        /// NotImplementedException, so any code that reaches Execute has to be ready to catch it.
        /// </summary>
        public override object Execute(int lOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override string Help
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object ID
        {
            get
            {
                throw new NotImplementedException("The method or operation is not implemented.");
            }
            set
            {
                throw new NotImplementedException("The method or operation is not implemented.");
            }
        }

        public override object Parameters
        {
            get
            {
                throw new NotImplementedException("The method or operation is not implemented.");
            }
            set
            {
                throw new NotImplementedException("The method or operation is not implemented.");
            }
        }

        public override int State
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override int Timeout
        {
            get
            {
                throw new NotImplementedException("The method or operation is not implemented.");
            }
            set
            {
                throw new NotImplementedException("The method or operation is not implemented.");
            }
        }

        #endregion

    }
}
