/*
 * Simulates rotator motion with a background thread, started in the constructor, that moves
 * Position toward TargetPosition every 5 ms. Callers on their own threads change only the target
 * and the halt, IsHoming and IsHomed flags. The loop picks these up on its next pass, so Halt and
 * Home do not take effect at once. Moves require IsHomed, which starts true; Home clears it until
 * the loop reaches position 0.
 */
using System;
using System.Threading;

namespace AlveTro.Sim
{
    public class RotatorSIM
    {
        Thread motionThread;
        /// <summary>
        /// With 5 ms sleeps and a StepSize of 0.001, each pass moves 5 × 20 × 0.001 = 0.1 degrees,
        /// about 20 degrees per second.
        /// </summary>
        const int stepsPerMillisecond = 20;
        const int sleepTimeMilliseconds = 5;

        public bool CanReverse { get; private set; } = true;
        public bool IsHomed { get; private set; } = true;
        public float StepSize { get; private set; } = 1f/1000;

        int instanceIDStorage = -1;

        /// <summary>
        /// Cleared by Rotator.Dispose; the loop checks it only at the top of each pass.
        /// </summary>
        internal bool running = true;

        /// <summary>
        /// Set by Halt and consumed by the monitor loop, which stops at the current position and
        /// then clears it.
        /// </summary>
        bool halt = false;

        public RotatorSIM(int instanceID)
        {
            motionThread = new Thread(new ThreadStart(MotionMonitor))
            {
                IsBackground = true
            };

            motionThread.Start();
            instanceIDStorage = instanceID;
        }

        void MotionMonitor()
        {
            while (running)
            {
                System.Threading.Thread.Sleep(sleepTimeMilliseconds);

                if (Connected)
                {
                    // A halt freezes the target at the current position and also ends a homing
                    // run, which leaves IsHomed false.
                    if (halt)
                    {
                        TargetPosition = Position;
                        halt = false;
                        IsHoming = false;
                    }
                    else if (Position != TargetPosition)
                    {
                        IsMoving = true;

                        var step = sleepTimeMilliseconds * stepsPerMillisecond * StepSize;
                        // Snaps to the target when it is closer than one step, so Position can
                        // equal TargetPosition exactly.
                        if (Math.Abs(Position - TargetPosition) < step)
                        {
                            Position = TargetPosition;
                        }
                        else
                        {
                            // Moves along the plain numeric difference, never across 0/360: going
                            // from 350 to 10 steps down through 340 degrees.
                            var sign = Math.Sign(Position - TargetPosition);
                            Position -= sign * step;
                        }
                    }
                    else
                    {
                        IsMoving = false;
                        // Homing finishes only when the target of 0 is reached without a halt in
                        // between.
                        if (IsHoming)
                        {
                            IsHomed = true;
                            IsHoming = false;
                        }
                    }
                }
            }
        }

        public bool Connected { get; set; }
        public bool IsHoming { get; private set; }
        public bool IsMoving { get; private set; }

        public float ParkPosition { get; set; }

        public float Position { get; private set; }
        public bool Reverse { get; set; }

        public float TargetPosition { get; private set; }

        public void Halt()
        {
            // Ignored when idle, so a flag left over from an idle moment cannot cancel a later
            // move.
            if (IsMoving) { halt = true; }
        }

        public void Home()
        {
            // A newer command replaces a halt that the monitor thread has not yet carried out.
            halt = false;
            TargetPosition = 0;
            IsHoming = true;
            IsHomed = false;
        }

        public void Park()
        {
            // Refuses to park during motion; otherwise this is an ordinary absolute move and still
            // needs IsHomed.
            if (IsMoving) { throw new ArgumentException(); }
            MoveAbsolute(ParkPosition);
        }

        public void MoveAbsolute(float position)
        {
            // Also throws during homing, because Home clears IsHomed until 0 is reached.
            if (!IsHomed) { throw new Exception("Cannot move the rotator until it is homed!"); }
            halt = false;
            TargetPosition = position;
            // Set here so IsMoving is already true before the loop's next pass; the loop clears it
            // once the target is reached.
            IsMoving = true;
        }
    }
}
