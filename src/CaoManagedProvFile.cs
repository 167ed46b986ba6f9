/*
 * Defines the file object, which is hidden from COM and is created through CreateFile by the
 * controller and by other file objects. Initialization and all file operations and properties
 * throw NotImplementedException. Only disposal, the variable-name query and the two factories
 * complete. The variable-name query filters the controller's shared static map for file entries.
 * CreateFile returns another instance of this class, so a file object can hand out child file
 * objects.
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
    Serializable]
    public class CaoManagedProvFile : CaoManagedProvFileBase
    {
        public CaoManagedProvFile()
        {
        }

        #region IDisposable Member

        /// <summary>
        /// Throws before using any argument, so the name, option and parent passed in are never
        /// stored.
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

        #region ICaoProvFile メンバ

        public override int Attribute
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Copy(string bstrName, string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// All three date getters throw, and none of them has a setter, so no date can be read or
        /// assigned through this object.
        /// </summary>
        public override object DateCreated
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object DateLastAccessed
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object DateLastModified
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

        public override void Move(string bstrName, string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override string Path
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override string Run(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override int Size
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override string Type
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        /// <summary>
        /// Both the getter and the setter throw, so file contents can be neither read nor written
        /// through this object.
        /// </summary>
        public override object Value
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

        #region ICaoProvFile_FileNames メンバ

        /// <summary>
        /// Unlike get_VariableNames, this consults no map and throws for any bstrOption.
        /// </summary>
        public override object get_FileNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        #endregion

        #region ICaoProvFile_VariableNames メンバ

        /// <summary>
        /// Filters the controller's static system map to File entries. Nothing is registered for
        /// File, so it returns an empty string array. It throws NullReferenceException if no
        /// controller has yet been constructed to create the map.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> names = new List<string>();
            foreach (SystemVariableInfo key in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (key.ParentObject == ParentObjectType.File)
                {
                    names.Add(key.Name);
                }
            }
            return names.ToArray();
        }

        #endregion

        /// <summary>
        /// Returns a new file object on each call, ignoring name and option. The child throws on
        /// initialization just as this one does.
        /// </summary>
        protected override CaoManagedProvFileBase CreateFile(string name, string option)
        {
            return new CaoManagedProvFile();
        }

        /// <summary>
        /// Returns a new variable object on each call, ignoring name and option.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
    }
}
