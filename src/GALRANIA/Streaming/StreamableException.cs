/*
 * Exception type for streaming errors, with the three standard Exception constructors: none, a
 * message, or a message plus an inner exception.
 */
using System;

namespace GALRANIA.Streaming
{
    public class StreamableException : Exception
    {
        public StreamableException() { }
        public StreamableException(string message) : base(message) { }
        public StreamableException(string message, System.Exception inner) : base(message, inner) { }
    }
}
