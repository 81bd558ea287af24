/*
 * Logging contract with plain, one-argument and two-argument trace calls, exception tracing, and a
 * Close call that ends logging.
 */
using System;

namespace Support.API
{
    public interface ILogger
    {
        void TraceException(string message, Exception exception);
        void Trace(string message);
        void Trace<TArgument1, TArgument2>(string message, TArgument1 argument1, TArgument2 argument2);
        void Trace(string message, string argument);
        void Trace(string message, long argument);

        void Close();
    }
}
