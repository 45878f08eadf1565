using System;
using OBDAVIA.Utilities.Logging;

namespace OBDAVIA.Utilities.ErrorHandling
{
    /// <summary>
    /// Publishes a caught exception: writes it, with its inner exceptions and stack, to the log.
    /// </summary>
    public static class ExceptionManager
    {
        public static void Publish(Exception exception)
        {
            if (exception == null)
                return;
            Log.Write(LogLevel.EXCEPTION, exception.ToString());
        }
    }
}
