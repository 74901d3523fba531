/*
 * Exception carrying a message and, optionally, the exception that caused it.
 */
using System;

namespace TELLERA.Components.WebServices
{
    public class DatacenterAccessException : ApplicationException
    {
        public DatacenterAccessException(string message) : base(message) { }
        /// <summary>
        /// Preserves the causing exception as InnerException for callers and logs.
        /// </summary>
        public DatacenterAccessException(string message, Exception innerException) : base(message, innerException) { }
    }
}
