/*
 * Hands out ids 1 to limit in turn, under a lock so that concurrent callers each get their own id.
 */
namespace Jalrobex.PyxisG3
{
	/// <summary>
	/// Gives 1, 2, ... limit, then starts again at 1.
	/// </summary>
	public class CyclicalTransactionIdGenerator
		: ITransactionIdGenerator
	{
		readonly int limit;
		readonly object lockObj = new object();
		int lastId;

		public CyclicalTransactionIdGenerator(int limit)
		{
			this.limit = limit;
		}

		public int GetNextTransactionId()
		{
			lock (lockObj)
			{
				// With limit 99, 99 is followed by 1; a limit below 1 gives 1 every time.
				lastId = lastId >= limit ? 1 : lastId + 1;
				return lastId;
			}
		}
	}
}
