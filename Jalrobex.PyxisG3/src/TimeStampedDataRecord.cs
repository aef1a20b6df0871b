namespace Jalrobex.PyxisG3
{
	using NodaTime;

	/// <summary>
	/// A record read from the hub at a known moment.
	/// </summary>
	public abstract class TimeStampedDataRecord
		: ITimestampedData
	{
		protected TimeStampedDataRecord()
		{
		}

		protected TimeStampedDataRecord(Instant timestamp)
		{
			ValidAt = timestamp;
		}

		public Instant ValidAt { get; internal set; }
	}

	public static class TimestampedDataExtensions
	{
		/// <summary>
		/// True when the record was taken longer than timeToLive ago; a missing record counts as old.
		/// </summary>
		public static bool IsOlderThan(this ITimestampedData record, Duration timeToLive)
		{
			if (record == null)
				return true;

			return SystemClock.Instance.GetCurrentInstant() - record.ValidAt > timeToLive;
		}
	}
}
