namespace Jalrobex.PyxisG3
{
	using System;
	using System.Collections.Generic;
	using System.Threading;

	/// <summary>
	/// One command sent to a device and the reply that carries the same transaction id.
	/// </summary>
	public class DeviceTransaction
	{
		readonly ManualResetEvent completed = new ManualResetEvent(false);

		internal DeviceTransaction(int transactionId, DeviceIdentifier device, string command, string parameter)
		{
			TransactionId = transactionId;
			Device = device;
			Command = command;
			Parameter = parameter;
		}

		public int TransactionId { get; private set; }
		public DeviceIdentifier Device { get; private set; }
		public string Command { get; private set; }
		public string Parameter { get; private set; }

		public ResponseType ResponseType { get; private set; }

		/// <summary>
		/// The reply's body lines, by key.
		/// </summary>
		public IDictionary<string, string> Response { get; private set; }

		/// <summary>
		/// The text sent to the hub, e.g. &lt;R101CURRENT&gt;.
		/// </summary>
		internal string CommandText
		{
			get { return String.Format("<{0}{1}{2:00}{3}{4}>", Device.Class, Device.Index, TransactionId, Command, Parameter); }
		}

		internal void Complete(ResponseType responseType, IDictionary<string, string> response)
		{
			ResponseType = responseType;
			Response = response;
			completed.Set();
		}

		internal bool WaitForCompletion(TimeSpan timeout)
		{
			return completed.WaitOne(timeout);
		}
	}
}
