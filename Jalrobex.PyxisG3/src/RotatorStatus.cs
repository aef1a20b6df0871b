/*
 * Snapshot of rotator motion state that Rotator binds from a status response with PropertyBinder.
 * Rotator.CurrentStatus calls InvalidateStatus once it is older than StatusTimeToLive, and Rotator
 * exposes each property through it.
 */
namespace Jalrobex.PyxisG3
{
	using NodaTime;

	public sealed class RotatorStatus
		: TimeStampedDataRecord
	{
		public RotatorStatus()
		{
		}

		internal RotatorStatus(Instant timestamp)
			: base(timestamp)
		{
		}
		
		/// <summary>
		/// Rotator.BeginRelativeMove compares this with MaximumPosition and 0, and sends no move
		/// past either end.
		/// </summary>
		[PyxisProtocolKeyName("Current Step")]
		public int PositionInSteps
		{
			get;
			internal set;
		}

		[PyxisProtocolKeyName("Target Step")]
		public int TargetPositionInSteps
		{
			get;
			internal set;
		}

		[PyxisProtocolKeyName("Current PA")]
		public int PositionInInstPA
		{
			get;
			internal set;
		}

		[PyxisProtocolKeyName("Target PA")]
		public int TargetPositionInInstPA
		{
			get;
			internal set;
		}

		[PyxisProtocolKeyName("Is Moving")]
		public bool Moving
		{
			get;
			internal set;
		}

		[PyxisProtocolKeyName("Is Homing")]
		public bool Homing
		{
			get;
			internal set;
		}

		[PyxisProtocolKeyName("Is Homed")]
		public bool Homed
		{
			get;
			internal set;
		}
	}
}
