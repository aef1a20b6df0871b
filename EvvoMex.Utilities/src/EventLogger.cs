using System;
using System.Diagnostics;

namespace Jalrobex
{
    /// <summary>
    /// Writes each message with its level to the trace listeners
    /// </summary>
    public static class EventLogger
    {
        public static void LogMessage(Exception ex)
        {
            LogMessage(ex.ToString(), TraceLevel.Error);
        }

        public static void LogMessage(string message, TraceLevel level)
        {
            Trace.WriteLine(message, level.ToString());
        }
    }
}
