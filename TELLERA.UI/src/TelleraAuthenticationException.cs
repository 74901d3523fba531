/*
 * Defines the exception raised when authentication-type discovery fails; it carries a message and
 * optionally the underlying cause.
 */
using System;

namespace TELLERA.UI
{
    public class TelleraAuthenticationException : ApplicationException
    {
        public TelleraAuthenticationException(string message) : base(message) { }
        public TelleraAuthenticationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
