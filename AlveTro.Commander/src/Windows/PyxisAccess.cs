using System;
using System.Collections.Generic;
using Jalrobex.Interfaces;

namespace Jalrobex.Windows
{
    /// <summary>
    /// Opens a Pyxis rotator through its ASCOM driver.
    /// </summary>
    public static class PyxisAccess
    {
        /// <summary>
        /// Creates the driver registered under progId; Model, IsHomed, IsHoming, Home and Park, which the
        /// ASCOM interface lacks, go through the driver's actions of the same names.
        /// </summary>
        public static IPyxis GetRotator(string progId)
        {
            return new AscomPyxis(new ASCOM.Standard.COM.DriverAccess.Rotator(progId));
        }

        private class AscomPyxis : IPyxis
        {
            private readonly ASCOM.Standard.COM.DriverAccess.Rotator driver;

            public AscomPyxis(ASCOM.Standard.COM.DriverAccess.Rotator driver)
            {
                this.driver = driver;
            }

            public PyxisModels Model => (PyxisModels)Enum.Parse(typeof(PyxisModels), driver.Action("GetModel", ""));
            public bool IsHomed => bool.Parse(driver.Action("IsHomed", ""));
            public bool IsHoming => bool.Parse(driver.Action("IsHoming", ""));
            public void Home() => driver.Action("Home", "");
            public void Park() => driver.Action("Park", "");

            public bool Connected { get => driver.Connected; set => driver.Connected = value; }
            public string Description => driver.Description;
            public string DriverInfo => driver.DriverInfo;
            public string DriverVersion => driver.DriverVersion;
            public string Name => driver.Name;
            public IList<string> SupportedActions => driver.SupportedActions;
            public string Action(string actionName, string actionParameters) => driver.Action(actionName, actionParameters);
            public void CommandBlind(string command, bool raw) => driver.CommandBlind(command, raw);
            public bool CommandBool(string command, bool raw) => driver.CommandBool(command, raw);
            public string CommandString(string command, bool raw) => driver.CommandString(command, raw);
            public void SetupDialog() => driver.SetupDialog();
            public bool CanReverse => driver.CanReverse;
            public bool IsMoving => driver.IsMoving;
            public float Position => driver.Position;
            public float MechanicalPosition => driver.MechanicalPosition;
            public bool Reverse { get => driver.Reverse; set => driver.Reverse = value; }
            public float StepSize => driver.StepSize;
            public float TargetPosition => driver.TargetPosition;
            public void Halt() => driver.Halt();
            public void Move(float deltaDegrees) => driver.Move(deltaDegrees);
            public void MoveAbsolute(float position) => driver.MoveAbsolute(position);
            public void MoveMechanical(float position) => driver.MoveMechanical(position);
            public void Sync(float position) => driver.Sync(position);
            public void Dispose() => driver.Dispose();
        }
    }
}
