/*
 * Builds and runs the text channels to the hub. The factory picks TCP or serial from a connection
 * string, and each channel sends ASCII text and raises DataReceived from a background reader
 * thread started by Open. Text is passed on in whatever chunks a read returned, so handlers run on
 * that reader thread and must join partial lines themselves. Close ends the reader indirectly: TCP
 * by closing the client so Read fails, serial by closing the port so the loop condition fails.
 */
namespace Jalrobex.PyxisG3
{
	using System;
	using System.Globalization;
	using System.IO.Ports;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading;

	public static class CommunicationsChannelFactory
	{
		/// <summary>
		/// "host:port" gives a TCP channel; anything else names a serial port.
		/// </summary>
		public static ICommunicationChannel FromConnectionString(string connectionString)
		{
			// The last colon splits host from port, so "hub.local:4030" gives port 4030, while
			// "COM3", ":4030" and "hub:" (an empty port) all go to serial; NumberStyles.None also
			// rejects signs and spaces in the port.
			var separator = connectionString.LastIndexOf(':');
			int port;
			if (separator > 0 && Int32.TryParse(connectionString.Substring(separator + 1), NumberStyles.None, CultureInfo.InvariantCulture, out port))
				return new TcpCommunicationChannel(connectionString.Substring(0, separator), port);

			return new SerialCommunicationChannel(connectionString);
		}
	}

	internal sealed class TcpCommunicationChannel
		: ICommunicationChannel
	{
		readonly string host;
		readonly int port;
		TcpClient client;
		NetworkStream stream;
		/// <summary>
		/// Volatile because the reader thread reads and clears it while Close and IsOpen run on
		/// other threads.
		/// </summary>
		volatile bool open;

		public TcpCommunicationChannel(string host, int port)
		{
			this.host = host;
			this.port = port;
		}

		public event EventHandler<DataReceivedEventArgs> DataReceived;

		public bool IsOpen
		{
			get { return open; }
		}

		public void Open()
		{
			client = new TcpClient();
			client.Connect(host, port);
			stream = client.GetStream();
			open = true;
			// The stream is handed to the thread so it keeps reading the stream it started with,
			// even after a later Open replaces the field.
			new Thread(ReadLoop) { IsBackground = true, Name = "Hub TCP reader" }.Start(stream);
		}

		void ReadLoop(object state)
		{
			var readStream = (NetworkStream)state;
			var buffer = new byte[1024];
			try
			{
				int count;
				while ((count = readStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					var handler = DataReceived;
					if (handler != null)
						handler(this, new DataReceivedEventArgs(Encoding.ASCII.GetString(buffer, 0, count)));
				}
			}
			catch (Exception e)
			{
				// Only the loss of the current, still open stream is logged; the failure caused by
				// Close, or by an older stream after a reopen, is silent.
				if (open && stream == readStream)
					EventLogger.LogMessage("Hub connection lost: " + e.Message, System.Diagnostics.TraceLevel.Warning);
			}

			// Only the reader of the current stream marks the channel closed, so an old reader
			// ending after a reopen leaves the new connection open.
			if (stream == readStream)
				open = false;
		}

		public void Send(string txData)
		{
			var bytes = Encoding.ASCII.GetBytes(txData);
			// Requires Open first: stream is null before Open and after Close.
			stream.Write(bytes, 0, bytes.Length);
		}

		public void Close()
		{
			open = false;
			if (client != null)
				client.Close();
			client = null;
			stream = null;
		}

		public void Dispose()
		{
			Close();
		}
	}

	internal sealed class SerialCommunicationChannel
		: ICommunicationChannel
	{
		readonly SerialPort port;

		public SerialCommunicationChannel(string portName)
		{
			// The 500 ms read timeout wakes the reader loop regularly to recheck IsOpen, so it
			// ends soon after Close.
			port = new SerialPort(portName, 115200, Parity.None, 8, StopBits.One) { Encoding = Encoding.ASCII, ReadTimeout = 500 };
		}

		public event EventHandler<DataReceivedEventArgs> DataReceived;

		public bool IsOpen
		{
			get { return port.IsOpen; }
		}

		public void Open()
		{
			port.Open();
			// Read on a thread of our own: Mono's SerialPort does not raise its DataReceived event.
			new Thread(ReadLoop) { IsBackground = true, Name = "Hub serial reader" }.Start();
		}

		void ReadLoop()
		{
			var buffer = new byte[1024];
			while (port.IsOpen)
			{
				int count;
				try
				{
					count = port.Read(buffer, 0, buffer.Length);
				}
				catch (TimeoutException)
				{
					// A timeout only means no data arrived; the loop continues while the port is
					// open.
					continue;
				}
				catch (Exception)
				{
					// Any other failure, such as the port closing during the read, ends the reader
					// without a log entry.
					return;
				}

				var handler = DataReceived;
				if (handler != null && count > 0)
					handler(this, new DataReceivedEventArgs(Encoding.ASCII.GetString(buffer, 0, count)));
			}
		}

		public void Send(string txData)
		{
			port.Write(txData);
		}

		public void Close()
		{
			if (port.IsOpen)
				port.Close();
		}

		public void Dispose()
		{
			port.Dispose();
		}
	}
}
