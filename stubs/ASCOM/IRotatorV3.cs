// Stand-in for the ASCOM platform's COM rotator interface ASCOM.DeviceInterface.IRotatorV3
// (the interface a Windows ASCOM local server's driver objects implement); only the members the
// project's driver object and the COM stand-in use.
using System.Collections;

namespace ASCOM.DeviceInterface
{
    public interface IRotatorV3
    {
        bool Connected { get; set; }
        string Description { get; }
        string DriverInfo { get; }
        string DriverVersion { get; }
        short InterfaceVersion { get; }
        string Name { get; }
        ArrayList SupportedActions { get; }
        string Action(string actionName, string actionParameters);
        void CommandBlind(string command, bool raw);
        bool CommandBool(string command, bool raw);
        string CommandString(string command, bool raw);
        void SetupDialog();
        void Dispose();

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
