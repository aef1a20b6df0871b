/*
 * Snapshot of a rotator's settings. Rotator fills it with PropertyBinder.BindProperties from a
 * configuration transaction's response, and calls InvalidateConfiguration once the snapshot is
 * older than ConfigurationTimeToLive. Each property's attribute gives its protocol key name.
 */
namespace Jalrobex.PyxisG3
{
	using NodaTime;

	public sealed class RotatorConfiguration
		: TimeStampedDataRecord
	{
		public RotatorConfiguration()
		{
		}

		internal RotatorConfiguration(Instant timestamp)
			: base (timestamp)
		{
		}

		[PyxisProtocolKeyName("Nickname")]
		public string Nickname
		{
			get;
			internal set;
		}

		[PyxisProtocolKeyName("Max Steps")]
		public int MaximumPosition
		{
			get;
			internal set;
		}

		[PyxisProtocolKeyName("Is Backlash Compensating")]
		public bool BacklashCompensationEnabled
		{
			get;
			internal set;
		}

		[PyxisProtocolKeyName("Backlash Steps")]
		public int BacklashCompensationSteps
		{
			get;
			internal set;
		}

		[PyxisProtocolKeyName("PA Offset")]
		public int SkyPositionAngleOffsetSteps
		{
			get;
			internal set;
		}

		[PyxisProtocolKeyName("Home On Start")]
		public bool HomeAtStartup
		{
			get;
			internal set;
		}

		[PyxisProtocolKeyName("Is Reversed")]
		public bool DirectionReversed
		{
			get;
			internal set;
		}

		[PyxisProtocolKeyName("Max Speed")]
		public int MaxStepsPerSecond
		{
			get;
			internal set;
		}

		/// <summary>
		/// Thousandths of a degree: SetParkPosition sends 90.5 as 90500, and Rotator.ParkPosition
		/// divides by 1000 to return 90.5.
		/// </summary>
		[PyxisProtocolKeyName("Park Position")]
		public int ParkPosition
		{
			get;
			internal set;
		}
	}
}
