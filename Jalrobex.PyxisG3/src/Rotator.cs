namespace Jalrobex.PyxisG3
{
	using System.Diagnostics;
	using System.Linq;

	using NodaTime;

	public sealed class Rotator
		: DeviceBase
	{
		#region Private state retention fields

		RotatorConfiguration currentConfiguration;

		RotatorStatus currentStatus;
		bool StatusPending;

		#endregion
		
		public Rotator(HubController hub, int deviceIndex = 1, string deviceType = "R")
			: base(hub, deviceType, deviceIndex)
		{
		}

		#region Properties

		/// <summary>
		/// Current rotator position in steps.
		/// </summary>
		public int PositionInSteps
		{
			get { return CurrentStatus.PositionInSteps; }
		}

		/// <summary>
		/// Gets the current target position in steps.
		/// </summary>
		public int TargetPositionInSteps
		{
			get { return CurrentStatus.TargetPositionInSteps; }
		}

		/// <summary>
		/// Gets the current position in instrument position angle.
		/// </summary>
		public int PositionInInstPA
		{
			get { return CurrentStatus.PositionInInstPA; }
		}

		/// <summary>
		/// Gets the current target position in instrument position angle.
		/// </summary>
		public int TargetPositionInInstPA
		{
			get { return CurrentStatus.TargetPositionInInstPA; }
		}

		/// <summary>
		/// Determines whether the controller is currently moving the rotator or not.
		/// </summary>
		public bool Moving
		{
			get { return CurrentStatus.Moving; }
		}

		/// <summary>
		/// Gets the currently configured park position for the rotator.
		/// </summary>
		public float ParkPosition
		{
			// The stored value is in thousandths of a degree, so 123456 reads back as 123.456.
			get { return (float)(CurrentConfiguration.ParkPosition / 1000d); }
		}

		/// <summary>
		/// Determines whether the controller is currently performing a homing operation
		/// 	or not.
		/// </summary>
		public bool Homing
		{
			get { return CurrentStatus.Homing; }
		}

		/// <summary>
		/// Gets a boolean indicating whether this device is currently at home position
		/// 	or not.
		/// </summary>
		public override bool Homed
		{
			get { return CurrentStatus.Homed; }
		}

		/// <summary>
		/// Gets the current rotator status.
		/// </summary>
		public RotatorStatus CurrentStatus
		{
			get
			{
				// The flag stops a refresh from starting again while one is running, so any read
				// of CurrentStatus made during InvalidateStatus gets the cached record instead of
				// recursing.
				if (StatusPending)
					return currentStatus;

				if (currentStatus.IsOlderThan(StatusTimeToLive))
				{
					StatusPending = true;
					try
					{
						InvalidateStatus();
					}
					finally
					{
						// Cleared in finally so a failing refresh does not leave the cache stuck
						// returning stale data forever.
						StatusPending = false;
					}
				}

				return currentStatus;
			}
			set
			{
				currentStatus = value;
			}
		}

		/// <summary>
		/// Gets the current rotator configuration.
		/// </summary>
		public RotatorConfiguration CurrentConfiguration
		{
			get
			{
				if (currentConfiguration.IsOlderThan(ConfigurationTimeToLive))
					InvalidateConfiguration();

				return currentConfiguration;
			}
			set
			{
				currentConfiguration = value;
			}
		}

		public override string Nickname
		{
			get { return CurrentConfiguration.Nickname; }
		}

		public override int MaxPositionInSteps
		{
			get { return CurrentConfiguration.MaximumPosition; }
		}

		public override bool BacklashCompensationEnabled
		{
			get { return CurrentConfiguration.BacklashCompensationEnabled; }
		}

		public override int BacklashCompensationSteps
		{
			get { return CurrentConfiguration.BacklashCompensationSteps; }
		}

		public bool DirectionReversed
		{
			get { return CurrentConfiguration.DirectionReversed; }
		}

		#endregion

		protected
		override
		void
		HandleConfigurationResponse(DeviceTransaction transaction)
		{
			CurrentConfiguration = PropertyBinder.BindProperties<RotatorConfiguration>(
				transaction.Response
				);
		}

		protected
		override
		void
		HandleStatusResponse(DeviceTransaction transaction)
		{
			try
			{
				var newStatus = PropertyBinder.BindProperties<RotatorStatus>(transaction.Response);

				ValidateStatus(newStatus);

				CurrentStatus = newStatus;
			}
			catch (System.Exception e)
			{
				// Any bind or validation failure keeps the previous status rather than replacing
				// it with a partial record.
				EventLogger.LogMessage(e.Message, TraceLevel.Error);
				// Unexpected data handled, ignore
			}
		}

		bool
		ValidateStatus(RotatorStatus status)
		{
			return true;
		}

		public void BeginRelativeMove(MoveDirection direction)
		{
			// Moves toward an end already reached are dropped without contacting the hub, judged
			// from the cached position.
			if (direction == MoveDirection.Forward)
			{
				if (PositionInSteps >= MaxPositionInSteps)
					return;
			}

			if (direction == MoveDirection.Reverse)
			{
				if (PositionInSteps <= 0)
					return;
			}

			TransactCommand("DOMOVE", (int)direction);
			// The status cache is dropped after a move so the next read reflects the new target
			// and motion.
			InvalidateStatus();
		}

		public void SetHomeAtStartup(bool enable)
		{
			TransactCommand("SETHOS", enable.AsInteger());
			// Settings commands change the configuration, so its cache is dropped to force a fresh
			// read.
			InvalidateConfiguration();
		}

		public void SetDirectionReversed(bool reversed)
		{
			TransactCommand("SETREV", reversed.AsInteger());
			InvalidateConfiguration();
		}

		public void SetParkPosition(float position)
		{
			// The remainder keeps the sign, so 370 becomes 10 but -30 stays -30 and is sent as
			// -30000.
			position = position % 360;
			// Scaled to thousandths and truncated toward zero, so 12.3456 is sent as 12345.
			TransactCommand("SETPRK", (int)(position * 1000));
			InvalidateConfiguration();
		}

		/// <summary>
		/// Moves to an instrument position angle in thousandths of a degree.
		/// </summary>
		public void MoveToRotator(int position)
		{
			TransactCommand("DOMOVA", position);
			InvalidateStatus();
		}

		public void Park()
		{
			TransactCommand("DOPARK");
			InvalidateStatus();
		}

		public void Reboot()
		{
			// The restart goes to the hub's own identifier rather than this rotator's.
			TransactCommand("RESETH", new DeviceIdentifier("H", 28), null);
		}
	}
}
