/*
 * Logs through System.Diagnostics.Trace with the event type's name as the category; the overload
 * taking an exception writes the message, a line break and the exception's text as an Error entry.
 */
using System;
using System.Diagnostics;

namespace ZENTAVAN.TELSAREX.DomainLayer.Logging
{
    internal enum LogEventType
    {
        Error
    }

    /// <summary>
    /// Writes each entry to the trace output.
    /// </summary>
    internal static class Logger
    {
        internal static void AddLogEntry(string message, Exception exception)
        {
            AddLogEntry(message + Environment.NewLine + exception, LogEventType.Error);
        }

        internal static void AddLogEntry(string message, LogEventType eventType)
        {
            Trace.WriteLine(message, eventType.ToString());
        }
    }
}
