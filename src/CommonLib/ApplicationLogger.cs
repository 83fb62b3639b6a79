using System;
using System.Diagnostics;

namespace CommonLib
{
    /// <summary>
    /// Writes the application's log lines, with their time, to the trace listeners.
    /// </summary>
    public static class ApplicationLogger
    {
        public static void Log(string message)
        {
            Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, message));
        }
    }
}
