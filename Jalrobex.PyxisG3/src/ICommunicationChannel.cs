/*
 * Contract for a disposable text link: open, send strings, raise DataReceived.
 */
namespace Jalrobex.PyxisG3
{
	using System;

	public interface ICommunicationChannel
		: IDisposable
	{
		void Open();
		void Close();
		void Send(string txData);
		event EventHandler<DataReceivedEventArgs> DataReceived;
		bool IsOpen { get; }
	}
}
