namespace Jalrobex.PyxisG3
{
	using System;

	/// <summary>
	/// Text received from the hub, as it arrived (not split into lines).
	/// </summary>
	public class DataReceivedEventArgs
		: EventArgs
	{
		public DataReceivedEventArgs(string data)
		{
			Data = data;
		}

		public string Data { get; private set; }
	}
}
