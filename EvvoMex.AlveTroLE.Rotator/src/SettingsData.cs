/*
 * Per-instance options saved as XML; initializers give the defaults used when no file loads.
 */
using System.Diagnostics;

namespace EvvoMex.AlveTroLE
{
	public class SettingsData
	{
		public float ParkPosition { get; set; }

		public bool ShowSetPAWarning { get; set; } = true;

		public TraceLevel LoggingLevel { get; set; } = TraceLevel.Warning;

		public string SerialNumber { get; set; } = "0";
	}
}
