/*
 * Implements Support.API.ILogger with empty methods, so every trace message, argument and
 * exception passed in is dropped, and Close releases nothing.
 */
using System;

namespace Support.API
{
    public class DummyLogger: Support.API.ILogger
    {
        public void Trace(string message)
        {
        }

        public void Trace<TArgument1, TArgument2>(string message, TArgument1 argument1, TArgument2 argument2)
        {
        }

        public void Trace(string message, string argument)
        {
        }

        public void Trace(string message, long argument)
        {
        }

        /// <summary>
        /// The exception is neither recorded nor rethrown, so the caller carries on unaffected.
        /// </summary>
        public void TraceException(string message, Exception exception)
        {
        }

        public void Close()
        {
        }
    }
}
