/*
 * Parses the hub's reply text as a two-state machine in which each state takes one line and
 * returns the state for the next line. WaitingForHeaderState looks for a "!txid type" line and
 * then starts a ReadingBodyState. That state collects key and value lines until "$", reports the
 * reply through the handler and returns to waiting.
 */
namespace Jalrobex.PyxisG3
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;

	/// <summary>
	/// Receives each complete reply: transaction id, type and body.
	/// </summary>
	internal delegate void ReplyReceivedHandler(int transactionId, ResponseType responseType, IDictionary<string, string> body);

	/// <summary>
	/// Skips lines until a reply header "!txid type".
	/// </summary>
	internal class WaitingForHeaderState
		: IParserState
	{
		readonly ReplyReceivedHandler replyReceived;

		public WaitingForHeaderState(ReplyReceivedHandler replyReceived)
		{
			this.replyReceived = replyReceived;
		}

		public IParserState ProcessIncomingLine(string payload)
		{
			if (!payload.StartsWith("!", StringComparison.Ordinal))
				return this;

			var parts = payload.Substring(1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int transactionId, responseType;
			// Any header that is not exactly two unsigned numbers, for example "!12" or "!12 -1",
			// is ignored, and the state keeps waiting.
			if (parts.Length != 2
				|| !Int32.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out transactionId)
				|| !Int32.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out responseType))
				return this;

			return new ReadingBodyState(replyReceived, transactionId, (ResponseType)responseType);
		}
	}

	/// <summary>
	/// Collects "Key = Value" lines until "$" ends the reply.
	/// </summary>
	internal class ReadingBodyState
		: IParserState
	{
		readonly ReplyReceivedHandler replyReceived;
		readonly int transactionId;
		readonly ResponseType responseType;
		readonly Dictionary<string, string> body = new Dictionary<string, string>();

		public ReadingBodyState(ReplyReceivedHandler replyReceived, int transactionId, ResponseType responseType)
		{
			this.replyReceived = replyReceived;
			this.transactionId = transactionId;
			this.responseType = responseType;
		}

		public IParserState ProcessIncomingLine(string payload)
		{
			if (payload == "$")
			{
				replyReceived(transactionId, responseType, body);
				return new WaitingForHeaderState(replyReceived);
			}

			var separator = payload.IndexOf('=');
			// A line with no "=" or starting with one is skipped; a repeated key keeps its last
			// value.
			if (separator > 0)
				body[payload.Substring(0, separator).Trim()] = payload.Substring(separator + 1).Trim();

			return this;
		}
	}
}
