/*
 * Data stamped with the NodaTime Instant at which its values held.
 */
namespace Jalrobex.PyxisG3
{
	using NodaTime;

	public interface ITimestampedData
	{
		Instant ValidAt { get; }
	}
}
