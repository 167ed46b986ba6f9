/*
 * Defines the robot object, which the controller creates through CreateRobot and which is hidden
 * from COM. Initialization throws NotImplementedException, as does every motion, gripper, hold and
 * halt operation and the attribute, help, ID and execute members; disposal does nothing. Its
 * variable-name query filters the controller's shared static map for robot entries, and it creates
 * variable objects on request.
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
    public class CaoManagedProvRobot : CaoManagedProvRobotBase
    {
        public CaoManagedProvRobot()
        {
        }

        #region IDisposable Member

        /// <summary>
        /// Throws before reading any argument, so nothing from name, option or parent is kept.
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

        #region ICaoProvRobot メンバ

        /// <summary>
        /// The axis, acceleration and deceleration values are neither checked nor used; the call
        /// throws for any input.
        /// </summary>
        public override void Accelerate(int lAxis, float fAccel, float fDecel)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override int Attribute
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Change(string bstrName)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Chuck and Unchuck both throw without reading the option string.
        /// </summary>
        public override void Chuck(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Drive(int lNo, float fMov, string bstrOpt)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        protected override object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void GoHome()
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Halt(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override string Help
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Hold(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Both accessors of ID throw, so the robot has no identifier that can be read or written.
        /// </summary>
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
        /// Neither the pose variant nor the option string is inspected before the exception.
        /// </summary>
        public override void Move(int lComp, object vntPose, string bstrOpt)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Rotate(object vntRotSuf, float fDeg, object vntPivot, string bstrOpt)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Speed(int lAxis, float fSpeed)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Unchuck(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Unhold(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        #endregion

        #region ICaoProvRobot_VariableNames メンバ

        /// <summary>
        /// Reads the controller's static system map, which exists only once a controller has been
        /// constructed. No robot entries are registered, so the result is an empty string array,
        /// and bstrOption is ignored.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> names = new List<string>();
            foreach (SystemVariableInfo key in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (key.ParentObject == ParentObjectType.Robot)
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
