/*
 * Writes log messages and exception messages to the console. The LoggingLevel property is stored,
 * but neither method reads it or the passed level.
 */
using System;

namespace EvvoMex.Utilities
{
    public class ConsoleLoggingProvider : ILoggingProvider
    {
        public LogEventLevel LoggingLevel { get; set; }

        public void LogMessage(Exception ex)
        {
            Console.WriteLine(ex.Message);
        }

        public void LogMessage(string message, LogEventLevel messageType)
        {
            Console.WriteLine(message);
        }
    }
}
