/*
 * Defines the task object, which the controller creates through CreateTask and which is hidden
 * from COM. Initialization, start, stop, delete and the attribute, file name, help, ID and execute
 * members throw NotImplementedException, while disposal does nothing. Its variable-name query
 * filters the controller's shared static map for task entries, and it creates variable objects on
 * request.
 */
using CAOPROVLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.SIEMENS.S7NetPlus
{
    [ComVisible(false),
    Serializable()]
    public class CaoManagedProvTask : CaoManagedProvTaskBase
    {
        public CaoManagedProvTask()
        {
        }

        #region IDisposable Member

        /// <summary>
        /// Throws before using any argument, so name, option and parent are never stored.
        /// </summary>
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        protected override void DisposeManagedObjects()
        {
        }

        protected override void DisposeUnmanagedObjects()
        {
        }
        #endregion

        #region ICaoProvTask メンバ

        public override int Attribute
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Delete(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        protected override object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override string FileName
        {
            get
            {
                throw new System.NotImplementedException("The method or operation is not implemented.");
            }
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

        /// <summary>
        /// Start and Stop throw for any lMode and option, so a task cannot be run or halted through
        /// this object.
        /// </summary>
        public override void Start(int lMode, string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Stop(int lMode, string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        #endregion

        #region ICaoProvTask_VariableNames メンバ

        /// <summary>
        /// Needs a controller to have been constructed so that the static map exists. No task
        /// entries are registered, so the result is an empty string array.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> names = new List<string>();
            foreach (SystemVariableInfo key in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (key.ParentObject == ParentObjectType.Task)
                {
                    names.Add(key.Name);
                }
            }
            return names.ToArray();
        }

        #endregion

        /// <summary>
        /// Returns a new variable object on each call, ignoring name and option.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
    }
}
