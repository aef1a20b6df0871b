/*
 * Runs request and reply over one hub channel. Transact takes an id, records the transaction in
 * pending, sends its text and blocks for up to three seconds. Meanwhile the channel's reader
 * thread feeds OnDataReceived, which splits the text into lines for the parser state machine; a
 * finished reply goes to OnReplyReceived, which completes the matching transaction and wakes the
 * caller. The hub's configuration is cached with its timestamp and fetched again after ten seconds
 * or after Close, a new channel or a brightness change clears it.
 */
namespace Jalrobex.PyxisG3
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Globalization;
	using System.Text;

	using NodaTime;

	/// <summary>
	/// The hub's own settings, read with CONFIG from the hub device.
	/// </summary>
	public sealed class HubConfiguration
		: TimeStampedDataRecord
	{
		[PyxisProtocolKeyName("Firmware Version")]
		public string FirmwareVersion
		{
			get;
			internal set;
		}

		[PyxisProtocolKeyName("LED Brightness")]
		public int LedBrightness
		{
			get;
			internal set;
		}
	}

	/// <summary>
	/// Sends commands to the devices behind one hub over a channel and matches each reply to its
	/// transaction by id.
	/// </summary>
	public class HubController
	{
		static readonly TimeSpan TransactionTimeout = TimeSpan.FromSeconds(3);
		static readonly Duration ConfigurationTimeToLive = Duration.FromSeconds(10);
		static readonly DeviceIdentifier HubDevice = new DeviceIdentifier("H", 28);

		readonly ITransactionIdGenerator transactionIds;
		/// <summary>
		/// Transactions awaiting a reply, by id; locked on every use because callers of Transact
		/// and the reader thread both change it.
		/// </summary>
		readonly Dictionary<int, DeviceTransaction> pending = new Dictionary<int, DeviceTransaction>();
		readonly StringBuilder received = new StringBuilder();
		ICommunicationChannel channel;
		IParserState parserState;
		HubConfiguration hubConfiguration;

		public HubController(ICommunicationChannel channel, ITransactionIdGenerator transactionIdGenerator)
		{
			transactionIds = transactionIdGenerator;
			SetCommunicationsChannel(channel);
		}

		public bool IsOpen
		{
			get { return channel.IsOpen; }
		}

		public HubConfiguration HubConfiguration
		{
			get
			{
				// A null cache counts as old, so the first read, and the first read after the
				// cache is cleared, sends CONFIG.
				if (hubConfiguration.IsOlderThan(ConfigurationTimeToLive))
					hubConfiguration = PropertyBinder.BindProperties<HubConfiguration>(Transact(HubDevice, "CONFIG", null).Response);

				return hubConfiguration;
			}
		}

		public void Open()
		{
			channel.Open();
		}

		public void Close()
		{
			channel.Close();
			hubConfiguration = null;
		}

		public void SetCommunicationsChannel(ICommunicationChannel communicationChannel)
		{
			if (channel != null)
			{
				channel.DataReceived -= OnDataReceived;
				channel.Dispose();
			}

			channel = communicationChannel;
			channel.DataReceived += OnDataReceived;
			// The buffer and parser are reset under the lock OnDataReceived holds, so a chunk
			// already being parsed on the reader thread finishes before the reset.
			lock (received)
			{
				received.Clear();
				parserState = new WaitingForHeaderState(OnReplyReceived);
			}
			hubConfiguration = null;
		}

		public void SetLedBrightness(int value)
		{
			Transact(HubDevice, "SETLED", value.ToString(CultureInfo.InvariantCulture));
			hubConfiguration = null;
		}

		/// <summary>
		/// Sends one command and waits for its reply; an error reply or no reply in time fails.
		/// </summary>
		internal DeviceTransaction Transact(DeviceIdentifier device, string command, string parameter)
		{
			if (!IsOpen)
				throw new InvalidOperationException("The connection to the hub is not open.");

			var transaction = new DeviceTransaction(transactionIds.GetNextTransactionId(), device, command, parameter);
			// Registered before sending, so a reply that arrives before WaitForCompletion starts
			// still finds its transaction.
			lock (pending)
				pending[transaction.TransactionId] = transaction;

			try
			{
				channel.Send(transaction.CommandText);
				// On a timeout the finally still removes the entry, so a late reply only logs a
				// warning.
				if (!transaction.WaitForCompletion(TransactionTimeout))
					throw new TimeoutException("The hub did not answer " + transaction.CommandText + " in time.");
			}
			finally
			{
				lock (pending)
				{
					DeviceTransaction current;
					// Removes the entry only if it is still this transaction, not a newer one that
					// was given the same id after the generator cycled.
					if (pending.TryGetValue(transaction.TransactionId, out current) && current == transaction)
						pending.Remove(transaction.TransactionId);
				}
			}

			// The message comes from the reply's "Error" line; if that line is absent the message
			// is null and the text ends after the colon.
			if (transaction.ResponseType == ResponseType.Error)
			{
				string message;
				transaction.Response.TryGetValue("Error", out message);
				throw new InvalidOperationException("The hub refused " + transaction.CommandText + ": " + message);
			}

			return transaction;
		}

		void OnDataReceived(object sender, DataReceivedEventArgs e)
		{
			lock (received)
			{
				received.Append(e.Data);
				int end;
				// Each pass takes one complete line: a buffer of "!5 1\r\nPos" gives the line "!5
				// 1" and keeps "Pos" for the next chunk, with the trailing \r dropped.
				while ((end = received.ToString().IndexOf('\n')) >= 0)
				{
					var line = received.ToString(0, end).TrimEnd('\r');
					received.Remove(0, end + 1);
					parserState = parserState.ProcessIncomingLine(line);
				}
			}
		}

		void OnReplyReceived(int transactionId, ResponseType responseType, IDictionary<string, string> body)
		{
			DeviceTransaction transaction;
			lock (pending)
			{
				if (pending.TryGetValue(transactionId, out transaction))
					pending.Remove(transactionId);
			}

			// Null when the id was never sent or was already given up after a timeout.
			if (transaction != null)
				transaction.Complete(responseType, body);
			else
				EventLogger.LogMessage("Reply to no pending transaction: " + transactionId, TraceLevel.Warning);
		}
	}
}
