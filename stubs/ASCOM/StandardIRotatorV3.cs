// Stand-in for ASCOM Standard's rotator interface ASCOM.Standard.Interfaces.IRotatorV3 (the ASCOM
// platform library); only the members the simulator and the COM client class implement.
using System;
using System.Collections.Generic;

namespace ASCOM.Standard.Interfaces
{
    public interface IRotatorV3 : IDisposable
    {
        bool Connected { get; set; }
        string Description { get; }
        string DriverInfo { get; }
        string DriverVersion { get; }
        short InterfaceVersion { get; }
        string Name { get; }
        IList<string> SupportedActions { get; }
        string Action(string actionName, string actionParameters);
        void CommandBlind(string command, bool raw);
        bool CommandBool(string command, bool raw);
        string CommandString(string command, bool raw);

        bool CanReverse { get; }
        bool IsMoving { get; }
        float Position { get; }
        float MechanicalPosition { get; }
        bool Reverse { get; set; }
        float StepSize { get; }
        float TargetPosition { get; }
        void Halt();
        void Move(float position);
        void MoveAbsolute(float position);
        void MoveMechanical(float position);
        void Sync(float position);
    }
}
