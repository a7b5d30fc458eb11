// Stand-in for the platform's logging library: writes each message as one line to standard error.
namespace DRAVEVIO.Robotics.Paint.Logging
{
    using System;

    /// <summary>
    /// The log. EventInfo and Verbose messages are trace-level and are not written.
    /// </summary>
    public static class Log
    {
        /// <summary>Message severities.</summary>
        public enum Severity
        {
            EventInfo,
            Verbose,
            WarnUser,
            Error,
            CRITICAL,
        }

        /// <summary>Logs an exception.</summary>
        public static void Exception(Exception exception)
        {
            Msg(Severity.Error, exception.GetType().Name + ": " + exception.Message);
        }

        /// <summary>Logs a message.</summary>
        public static void Msg(Severity severity, string text)
        {
            if (severity > Severity.Verbose)
            {
                Console.Error.WriteLine("{0:HH:mm:ss} {1}: {2}", DateTime.Now, severity, text);
            }
        }

        /// <summary>Logs a message with its source.</summary>
        public static void Msg(Severity severity, string source, string text)
        {
            Msg(severity, source + ": " + text);
        }
    }
}
