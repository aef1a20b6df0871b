// Stand-in for one Pyxis LE rotator of the USB device library (Jalrobex.PyxisLE): a simulated device
// that keeps its settings in memory and turns toward its target at a finite speed.
// Angles: the device PA is the mechanical angle from the home sensor; the sky PA is the device PA
// plus the zero offset (in steps), both in 0..360. A setting out of range is refused and sets ErrorState.
using System;
using System.Diagnostics;

namespace Jalrobex.PyxisLE
{
	public class Rotator
	{
		private const double DegreesPerSecond = 120;

		private const short DefaultZeroOffset = 0;
		private const bool DefaultBacklashEnabled = true;
		private const short DefaultBacklashSteps = 20;
		private const short MaxBacklashSteps = 255;

		private const short ErrorNone = 0;
		private const short ErrorZeroOffsetRange = 1;
		private const short ErrorBacklashRange = 2;

		private readonly object sync = new object();
		private readonly Stopwatch clock = Stopwatch.StartNew();

		// Motion in device degrees: from startAngle at startTime toward targetAngle.
		private double startAngle;
		private double targetAngle;
		private double startTime;
		private bool homing;
		private bool homed;

		private short errorState;
		private short zeroOffset = DefaultZeroOffset;
		private bool backlashEnabled = DefaultBacklashEnabled;
		private short backlashSteps = DefaultBacklashSteps;
		private bool reverse;

		internal Rotator(string serialNumber)
		{
			SerialNumber = serialNumber;
			// Before homing the angle is unknown to the user; the device starts half a turn away.
			startAngle = targetAngle = 180;
		}

		public string SerialNumber { get; }

		public string FirmwareVersion
		{
			get { return "1.0.0"; }
		}

		public int StepsPerRev
		{
			get { return 7200; }
		}

		public bool IsAttached
		{
			get { return Rotators.AttachedSerialNumbers().Contains(SerialNumber); }
		}

		public short ErrorState
		{
			get { lock (sync) return errorState; }
		}

		public string GetErrorMessage(short errorCode)
		{
			switch (errorCode)
			{
				case ErrorNone:
					return "No error";
				case ErrorZeroOffsetRange:
					return "The zero offset must be between 0 and " + (StepsPerRev - 1) + " steps.";
				case ErrorBacklashRange:
					return "The backlash must be between 0 and " + MaxBacklashSteps + " steps.";
				default:
					return "Unknown error " + errorCode;
			}
		}

		public short ZeroOffset
		{
			get { lock (sync) return zeroOffset; }
			set
			{
				lock (sync)
				{
					if (value < 0 || value >= StepsPerRev)
					{
						errorState = ErrorZeroOffsetRange;
						return;
					}
					zeroOffset = value;
					errorState = ErrorNone;
				}
			}
		}

		public bool BacklashEnabled
		{
			get { lock (sync) return backlashEnabled; }
			set { lock (sync) backlashEnabled = value; }
		}

		public short BacklashSteps
		{
			get { lock (sync) return backlashSteps; }
			set
			{
				lock (sync)
				{
					if (value < 0 || value > MaxBacklashSteps)
					{
						errorState = ErrorBacklashRange;
						return;
					}
					backlashSteps = value;
					errorState = ErrorNone;
				}
			}
		}

		public bool Reverse
		{
			get { lock (sync) return reverse; }
			set { lock (sync) reverse = value; }
		}

		public void RestoreDefaults()
		{
			lock (sync)
			{
				zeroOffset = DefaultZeroOffset;
				backlashEnabled = DefaultBacklashEnabled;
				backlashSteps = DefaultBacklashSteps;
				reverse = false;
				errorState = ErrorNone;
			}
		}

		public bool IsMoving
		{
			get { lock (sync) return !homing && AngleNow() != targetAngle; }
		}

		public bool IsHoming
		{
			get { lock (sync) { UpdateHoming(); return homing; } }
		}

		public bool IsHomed
		{
			get { lock (sync) { UpdateHoming(); return homed; } }
		}

		/// <summary>
		/// Turns forward until the home sensor (device angle 0, a full turn when already there); clears
		/// an error state.
		/// </summary>
		public void Home()
		{
			lock (sync)
			{
				double angle = AngleNow();
				StartMotion(angle, 360);
				homing = true;
				homed = false;
				errorState = ErrorNone;
			}
		}

		public void Halt_Move()
		{
			lock (sync)
			{
				double angle = Wrap(AngleNow());
				StartMotion(angle, angle);
				homing = false;
			}
		}

		public float CurrentDevicePA
		{
			set { lock (sync) StartMotion(Wrap(AngleNow()), Wrap(value)); }
		}

		public double CurrentSkyPA
		{
			get { lock (sync) return Wrap(Wrap(AngleNow()) + ZeroOffsetDegrees()); }
			set { lock (sync) StartMotion(Wrap(AngleNow()), Wrap(value - ZeroOffsetDegrees())); }
		}

		public double TargetSkyPA
		{
			get { lock (sync) return Wrap(targetAngle + ZeroOffsetDegrees()); }
		}

		private double ZeroOffsetDegrees()
		{
			return zeroOffset * 360.0 / StepsPerRev;
		}

		private void StartMotion(double from, double to)
		{
			UpdateHoming();
			startAngle = from;
			targetAngle = to;
			startTime = clock.Elapsed.TotalSeconds;
			homing = false;
		}

		// A home ends when the turn reaches the sensor.
		private void UpdateHoming()
		{
			if (homing && AngleNow() == targetAngle)
			{
				homing = false;
				homed = true;
				startAngle = targetAngle = 0;
			}
		}

		private double AngleNow()
		{
			double travelled = (clock.Elapsed.TotalSeconds - startTime) * DegreesPerSecond;
			double distance = Math.Abs(targetAngle - startAngle);
			if (travelled >= distance)
				return targetAngle;
			return startAngle + Math.Sign(targetAngle - startAngle) * travelled;
		}

		private static double Wrap(double angle)
		{
			angle %= 360;
			return angle < 0 ? angle + 360 : angle;
		}
	}
}
