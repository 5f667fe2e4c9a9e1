using System;
using System.Diagnostics;

namespace PMSLIB
{
    /// <summary>
    /// Writes caught exceptions to the trace log, with the name of the type or role they came from.
    /// </summary>
    public static class ExceptionLogger
    {
        public static void Log(Exception ex)
        {
            Log(ex, string.Empty);
        }

        public static void Log(Exception ex, string source)
        {
            if (ex == null)
            {
                return;
            }
            Trace.TraceError("{0:yyyy-MM-dd HH:mm:ss} {1} {2}", DateTime.Now, source, ex);
        }
    }
}
