/*
 * Defines two key types for the controller's variable maps, one for system variables and one for
 * user variables; they are identical apart from their names. Each key pairs a parent object type
 * with a variable name. Two keys are equal when the types match and the names match ignoring case,
 * so a dictionary keyed by them stores @version and @VERSION as one entry.
 */
using System;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.SIEMENS.S7NetPlus
{
    [
		ComVisible(false)
    ]
    public class SystemVariableInfo : IComparable<SystemVariableInfo>
    {
        private String _name;
        private ParentObjectType _parentObject;

        public SystemVariableInfo(ParentObjectType parent, String name)
        {
            _parentObject = parent;
            _name = name;
        }

        public ParentObjectType ParentObject
        {
            get { return _parentObject; }
        }

        public String Name
        {
            get { return _name; }
        }

        public override bool Equals(object obj)
        {
            SystemVariableInfo info = obj as SystemVariableInfo;

            if (info == null)
            {
                return false;
            }

            // Calling ToUpper on both names gives the case-insensitive match. A null Name on
            // either side throws NullReferenceException here.
            return ParentObject == info.ParentObject && Name.ToUpper() == info.Name.ToUpper();
        }

        public override int GetHashCode()
        {
            // Hashes the same upper-cased text that Equals compares, so equal keys get equal
            // hashes. For example, Controller with @version hashes the string Controller, a tab,
            // then @VERSION.
            return String.Format("{0}\t{1}", ParentObject, Name.ToUpper()).GetHashCode();

        }
        public int CompareTo(SystemVariableInfo other)
        {
            // Orders first by the enum value of the parent type and then by the upper-cased name,
            // so entries of one parent type sort together. A null other throws.
            int ret = ParentObject.CompareTo(other.ParentObject);
            if (ret == 0)
            {
                ret = Name.ToUpper().CompareTo(other.Name.ToUpper());
            }
            return ret;
        }
    }

    [
        ComVisible(false)
    ]
    public class UserVariableInfo : IComparable<UserVariableInfo>
    {
        private String _name;

        private ParentObjectType _parentObject;

        public UserVariableInfo(ParentObjectType parent, String name)
        {
            _parentObject = parent;
            _name = name;
        }

        public ParentObjectType ParentObject
        {
            get { return _parentObject; }
        }

        public String Name
        {
            get { return _name; }
        }

        public override bool Equals(object obj)
        {
            UserVariableInfo info = obj as UserVariableInfo;

            if (info == null)
            {
                return false;
            }

            // Uses the same rule as SystemVariableInfo: the parent type must match, and the names
            // are compared after ToUpper.
            return ParentObject == info.ParentObject && Name.ToUpper() == info.Name.ToUpper();
        }

        public override int GetHashCode()
        {
            return String.Format("{0}\t{1}", ParentObject, Name.ToUpper()).GetHashCode();

        }

        public int CompareTo(UserVariableInfo other)
        {
            int ret = ParentObject.CompareTo(other.ParentObject);
            if (ret == 0)
            {
                ret = Name.ToUpper().CompareTo(other.Name.ToUpper());
            }
            return ret;
        }
    }
}
