/*
 * Declares log levels numbered 0 (Verbose) to 6 (Off), and a logger contract with a settable
 * LoggingLevel plus string and exception logging.
 */
using System;


namespace EvvoMex.Utilities
{
    public enum LogEventLevel
    {
        Verbose,
        Debug,
        Information,
        Warning,
        Error,
        Fatal,
        Off
    }

    public interface ILoggingProvider
    {
        LogEventLevel LoggingLevel { get; set; }
        void LogMessage(string message, LogEventLevel messageType);
        void LogMessage(System.Exception ex);
    }
}
