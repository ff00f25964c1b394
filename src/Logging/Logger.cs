using System;

namespace EDC.Platform.Logging
{
    /// <summary>
    /// Writes log lines with time, level and message to the console
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Shared logger instance
        /// </summary>
        public static Logger Instance { get; } = new Logger();

        private Logger() { }

        /// <summary>
        /// Logs an information message
        /// </summary>
        /// <param name="message">Message to log</param>
        public void Info(string message)
        {
            Write("INFO", message);
        }

        /// <summary>
        /// Logs an error message
        /// </summary>
        /// <param name="message">Message to log</param>
        public void Error(string message)
        {
            Write("ERROR", message);
        }

        private static void Write(string level, string message)
        {
            Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}");
        }
    }
}
