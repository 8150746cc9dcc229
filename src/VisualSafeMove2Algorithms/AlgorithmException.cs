/*
 * Exception raised when a geometry algorithm cannot produce a result, optionally wrapping the
 * exception that caused it.
 */
using System;

namespace VisualSafeMove2Algorithms
{
    public class AlgorithmException : Exception
    {
        public AlgorithmException(string message) : base(message)
        {
        }

        public AlgorithmException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
