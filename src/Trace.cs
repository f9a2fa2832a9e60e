using System;

namespace BraveLix
{
    /// <summary>
    /// Writes messages to the plug-in's log through TraceWriter.
    /// </summary>
    static class Trace
    {
        public static void Message(string msg)
        {
            TraceWriter.Instance.Message(msg);
        }

        /// <summary>
        /// The exception's type, message and stack trace.
        /// </summary>
        public static void Message(Exception ex)
        {
            TraceWriter.Instance.Message(ex.ToString());
        }
    }
}
