/*
 * Defines the extension object, which the controller creates through CreateExtension and which is
 * hidden from COM. Initialization throws NotImplementedException, as do the attribute, help, ID
 * and execute members, while disposal does nothing. Its variable-name query filters the
 * controller's shared static map for extension entries, and it creates variable objects on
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
    public class CaoManagedProvExtension : CaoManagedProvExtensionBase
    {
        public CaoManagedProvExtension()
        {
        }

        #region IDisposable Member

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

        #region ICaoProvExtension メンバ

        public override int Attribute
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        protected override object FinalExecute(string bstrCommand, object vntParam)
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

        #endregion

        #region ICaoProvExtension_VariableNames メンバ

        /// <summary>
        /// Reads the static map on the controller class, so a controller must have been constructed
        /// first or the map is null. No extension entries are registered, so the result is an empty
        /// string array.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> names = new List<string>();
            foreach (SystemVariableInfo key in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (key.ParentObject == ParentObjectType.Extension)
                {
                    names.Add(key.Name);
                }
            }
            return names.ToArray();
        }
        #endregion

        /// <summary>
        /// Returns a new variable object on every call, ignoring name and option.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
    }
}
