/*
 * Source of integer transaction ids, one returned per call.
 */
namespace Jalrobex.PyxisG3
{
	public interface ITransactionIdGenerator
	{
		int GetNextTransactionId();
	}
}
