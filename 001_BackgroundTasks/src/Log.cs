using System;

namespace Facebook.Services
{
    /// <summary>
    /// Writes errors to standard error
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Set when running as the background agent
        /// </summary>
        public static bool IsAgent { get; set; }

        /// <summary>
        /// Writes the error, marked as coming from the agent when IsAgent is set
        /// </summary>
        /// <param name="exception">the error</param>
        public static void Error(Exception exception)
        {
            Console.Error.WriteLine((IsAgent ? "[agent] " : "") + exception);
        }
    }
}
