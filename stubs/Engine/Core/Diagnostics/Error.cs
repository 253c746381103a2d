// Stand-in for the engine's Error: the events through which the engine reports fatal errors and log lines.
using System;

namespace Telmetra.StarDynasties.Engine.Diagnostics
{
    /// <summary>
    /// The engine raises FatalError when work on one of its threads fails, and ExternalLogMessage
    /// for lines meant for the host's log.
    /// </summary>
    public static class Error
    {
        public static event EventHandler<FatalErrorEventArgs> FatalError;

        public static event EventHandler<LogMessageEventArgs> ExternalLogMessage;

        /// <summary>
        /// Reports a failure to the FatalError subscribers (or to standard error if there are none).
        /// </summary>
        public static void RaiseFatalError(Exception exception)
        {
            EventHandler<FatalErrorEventArgs> handler = FatalError;
            if (handler != null)
            {
                handler(null, new FatalErrorEventArgs(exception.Message, exception.StackTrace));
            }
            else
            {
                Console.Error.WriteLine(exception);
            }
        }

        /// <summary>
        /// Passes a line to the ExternalLogMessage subscribers.
        /// </summary>
        public static void Log(string message)
        {
            EventHandler<LogMessageEventArgs> handler = ExternalLogMessage;
            if (handler != null)
            {
                handler(null, new LogMessageEventArgs(message));
            }
        }

        public class FatalErrorEventArgs : EventArgs
        {
            public FatalErrorEventArgs(string message, string stackTrace)
            {
                Message = message;
                StackTrace = stackTrace;
            }

            public string Message { get; }

            public string StackTrace { get; }
        }

        public class LogMessageEventArgs : EventArgs
        {
            public LogMessageEventArgs(string message)
            {
                Message = message;
            }

            public string Message { get; }
        }
    }
}
