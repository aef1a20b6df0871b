using System;
using System.Collections.Generic;

namespace Jalrobex.Interfaces
{
    /// <summary>
    /// A Pyxis rotator device as the ASCOM driver and AlveTro Commander use it.
    /// </summary>
    public interface IPyxis : IDisposable
    {
        bool Connected { get; set; }
        string Description { get; }
        string DriverInfo { get; }
        string DriverVersion { get; }
        string Name { get; }
        IList<string> SupportedActions { get; }
        PyxisModels Model { get; }

        string Action(string actionName, string actionParameters);
        void CommandBlind(string command, bool raw);
        bool CommandBool(string command, bool raw);
        string CommandString(string command, bool raw);
        void SetupDialog();

        bool CanReverse { get; }
        bool IsHomed { get; }
        bool IsHoming { get; }
        bool IsMoving { get; }
        float Position { get; }
        float MechanicalPosition { get; }
        bool Reverse { get; set; }
        float StepSize { get; }
        float TargetPosition { get; }

        void Home();
        void Park();
        void Halt();
        void Move(float deltaDegrees);
        void MoveAbsolute(float position);
        void MoveMechanical(float position);
        void Sync(float position);
    }
}
